/*
 * Shows a stored membership statement as a PDF. When navigation sets the id query value, the
 * setter starts a load that reads the header texts and the Documents row with that Id. It decodes
 * that row's base64 PdfContent into a file in the cache directory and publishes the path for the
 * viewer. Sharing sends that same file, and Back goes one level up.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// PolicyPdfPage?id={displayReference}: writes that product's stored statement (base64 PDF in
    /// Documents.PdfContent) to a file for the PdfView; the header shares the file or goes back.
    /// </summary>
    [QueryProperty(nameof(Id), "id")]
    public partial class PolicyPdfVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;
        private string id;

        [ObservableProperty] bool isHorizontal;
        [ObservableProperty] string pdfFilePath;
        [ObservableProperty] string back;
        [ObservableProperty] string header;

        public ICommand BackCommand { get; }
        public ICommand SharePdfCommand { get; }

        public PolicyPdfVM(ICommonRepo commonRepo, ILogService errorLog)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            BackCommand = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
            SharePdfCommand = new AsyncRelayCommand(SharePdfAsync);
        }

        public string Id
        {
            get => id;
            set
            {
                id = value;
                // The setter only starts the load; the page fills in when it completes.
                LoadPdfAsync();
            }
        }

        private async Task LoadPdfAsync()
        {
            try
            {
                Back = (await _commonRepo.GetSingleDataAsync<Dictionaries>("back"))?.Value;
                Header = (await _commonRepo.GetSingleDataAsync<Dictionaries>("proofofmembershiptitle"))?.Value;
                var document = await _commonRepo.GetSingleDataAsync<Documents>(id);
                // A missing row or empty content ends here with PdfFilePath unset, so sharing then
                // does nothing.
                if (string.IsNullOrEmpty(document?.PdfContent))
                    return;
                // The file name joins DocumentName and the id, so loading the same document again
                // overwrites its file.
                var path = Path.Combine(FileSystem.CacheDirectory, $"{document.DocumentName}_{id}.pdf");
                // Content that is not valid base64 makes FromBase64String throw a FormatException,
                // which the catch logs.
                await File.WriteAllBytesAsync(path, Convert.FromBase64String(document.PdfContent));
                PdfFilePath = path;
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "LoadPdfAsync");
            }
        }

        private async Task SharePdfAsync()
        {
            if (string.IsNullOrEmpty(PdfFilePath))
                return;
            await Share.Default.RequestAsync(new ShareFileRequest { Title = Header, File = new ShareFile(PdfFilePath) });
        }
    }
}
