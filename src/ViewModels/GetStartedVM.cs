/*
 * Backs a getting-started screen. It loads rows through ICommonRepo and turns each into a
 * GetStarted slide with a cycling background colour, then exposes the selected slide and the
 * values of a flip-and-grow image animation. Every notifying property goes through SetProperty,
 * which stores the value, raises PropertyChanged and then runs an optional callback. Setting
 * CurrentItem therefore updates the colour and image and starts the animation again. The skip
 * command moves to the home page and shows a popup once.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Views.HintPages;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    public class GetStartedVM : INotifyPropertyChanged
    {
        #region Private Members
        private readonly ICommonRepo _commonRepo;
        private ObservableCollection<GetStarted> _getStartList;
        private bool _isAnimating;
        private double _animatedImageRotationY;
        private double _animatedImageWidth;
        private double _animatedImageHeight;
        private Color _imageColor;
        private GetStarted _currentItem;

        #endregion

        public GetStartedVM(ICommonRepo commonRepo)
        {
            _commonRepo = commonRepo;          
            ImageColor = Colors.Purple;
            // Going from false to true here already starts a flip through UpdateAnimationState,
            // and the call below starts another loop that reads the same flag.
            IsAnimating = true;
            AnimatedImageWidth = 50;
            AnimatedImageHeight = 50;
            AnimateImageRotation();
            ImageColor = Colors.Transparent;
            // Not awaited, so the constructor returns before the data arrives. GetStartList and
            // CurrentItem are announced later through PropertyChanged, and a failure is only
            // written to the console.
            GetContentAsync();
            
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand.
        /// </summary>
        public ICommand SkipToNextPage => new RelayCommand(Gotonextpage);

        #region Public Properties
        public ObservableCollection<GetStarted> GetStartList
        {
            get => _getStartList;
            private set => SetProperty(ref _getStartList, value);
        }

        /// <summary>
        /// These three are set only privately and raise no PropertyChanged, unlike the properties
        /// around them.
        /// </summary>
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Image { get; private set; }
        public bool IsAnimating
        {
            get => _isAnimating;
            set => SetProperty(ref _isAnimating, value, UpdateAnimationState);
        }
        public double AnimatedImageRotationY
        {
            get => _animatedImageRotationY;
            set => SetProperty(ref _animatedImageRotationY, value);
        }
        public double AnimatedImageWidth
        {
            get => _animatedImageWidth;
            set => SetProperty(ref _animatedImageWidth, value);
        }
        public double AnimatedImageHeight
        {
            get => _animatedImageHeight;
            set => SetProperty(ref _animatedImageHeight, value);
        }
        public Color ImageColor
        {
            get => _imageColor;
            set => SetProperty(ref _imageColor, value, () =>
            {
                Console.WriteLine($"ImageColor updated to: {_imageColor}");
            });
        }

        public GetStarted CurrentItem
        {
            get => _currentItem;
            set => SetProperty(ref _currentItem, value, () =>
            {
                // A null item gives a transparent colour.
                ImageColor = _currentItem?.BackgroundColor ?? Colors.Transparent;
                Console.WriteLine("CurrentItem updated to: " + _currentItem?.Title);
                if (GetStartList != null && _currentItem != null)
                {
                    // If the item is not in the list, IndexOf gives -1. In C#, -1 % 3 is -1, so
                    // UpdateImage falls to its default arm and returns Image.
                    int currentIndex = GetStartList.IndexOf(_currentItem);
                    // UpdateImage already writes the name to CurrentItem and raises a CurrentItem
                    // change, so the next line assigns the same value again.
                    string newImageName = UpdateImage(currentIndex);
                    CurrentItem.Image = newImageName;
                }

                // Runs even when the new item is null.
                AnimateImageRotation();
            });
        }
        #endregion

        #region Private Methods
        private async Task GetContentAsync()
        {
            try
            {
                var getstarted = await _commonRepo.GetAllDataAsync<RENVIREL.DataModels.GettingStarted>();
                var colors = new List<Color>
                {
                    Color.FromArgb("#FF1493"), // Deep Pink
                    Color.FromArgb("#88CC00"), // Chartreuse
                    Color.FromArgb("#FF8C00")  // Dark Orange
                };
                int colorIndex = 0;

                // colorIndex++ runs once per row as the ObservableCollection constructor
                // enumerates the query, so five rows get the first, second, third, first and
                // second colour.
                GetStartList = new ObservableCollection<GetStarted>(getstarted.Select(item => new GetStarted
                {
                    Title = item.Title,
                    Description = item.Description,
                    BackgroundColor = colors[colorIndex++ % colors.Count]
                }));

                // Goes through the CurrentItem setter, which applies the first slide's colour and
                // image and animates. An empty result gives null, which equals the initial null
                // and so triggers nothing.
                CurrentItem = GetStartList.FirstOrDefault();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UpdateAnimationState()
        {
            // Runs from the IsAnimating setter only after the value actually changed.
            if (IsAnimating)
            {
                AnimateImageRotation();
            }
            else
            {
                AnimatedImageRotationY = 0; // Reset the rotation when animation stops
            }
        }

        /// <summary>
        /// Callers get control back at the first frame delay. When a flip ends, IsAnimating becomes
        /// false, which resets the rotation to 0 through UpdateAnimationState and makes any other
        /// running loop stop at its next check.
        /// </summary>
        private async void AnimateImageRotation()
        {
            IsAnimating = true;
            await AnimateFlipForward();
            IsAnimating = false;
        }

        private async Task AnimateFlipForward()
        {
            double initialWidth = 50;
            double initialHeight = 50;
            double finalWidth = 250;
            double finalHeight = 250;
            int duration = 1000; // Duration of the animation in milliseconds
            int frameInterval = 16; // Approximately 60 frames per second

            DateTime startTime = DateTime.Now;
            // Besides timing out, the loop stops as soon as IsAnimating turns false.
            while (IsAnimating && (DateTime.Now - startTime).TotalMilliseconds < duration)
            {
                // At 500 ms, progress is 0.5, giving a rotation of 180 and a width and height of
                // 150. Inside the loop, progress stays below 1.
                double progress = (DateTime.Now - startTime).TotalMilliseconds / duration;
                AnimatedImageRotationY = progress * 360; // Rotate 360 degrees
                AnimatedImageWidth = initialWidth + (finalWidth - initialWidth) * progress;
                AnimatedImageHeight = initialHeight + (finalHeight - initialHeight) * progress;
                await Task.Delay(frameInterval);
            }
            // Runs whether the loop timed out or was stopped, so the image always ends unrotated
            // at 250 by 250.
            AnimatedImageRotationY = 0;
            AnimatedImageWidth = finalWidth;
            AnimatedImageHeight = finalHeight;
        }
        private async void Gotonextpage()
        {
            // The navigation is awaited first, so the popup opens after the route change.
            if (!(Shell.Current.CurrentPage is Views.HomePage))
            {
                await Shell.Current.GoToAsync("HomePage");
            }

            // The flag lives in Preferences, so the popup appears only once across launches, and
            // it is set only after ShowPopup returns.
            if (!Preferences.Get("IsPopupShown", false))
            {
                Page currentPage = Microsoft.Maui.Controls.Application.Current.MainPage;
                currentPage.ShowPopup(new GetStartedPopup());

                Preferences.Set("IsPopupShown", true);
            }
        }
        private void SetProperty<T>(ref T storage, T value, Action onChanged = null, [CallerMemberName] string propertyName = null)
        {
            // Equal values return here with no event and no callback. Otherwise the callback runs
            // after the event, so it sees the stored value.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return;

            storage = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke();
        }

        private string UpdateImage(int index)
        {
            // The images repeat from the fourth slide on, as the slide colours do.
            string imageName = (index % 3) switch
            {
                0 => "get_started_support.png",
                1 => "get_started_defend.png",
                2 => "get_started_guide.png",
                _ => Image // Default image if none of the above
            };

            // Besides returning the name, this writes it onto the current slide and announces
            // CurrentItem, so bindings to its Image refresh. For example, index 4 gives 4 % 3 = 1
            // and get_started_defend.png.
            if (CurrentItem != null)
            {
                CurrentItem.Image = imageName;
                OnPropertyChanged(nameof(CurrentItem));
            }

            return imageName;
        }
    }
}
