using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The My News choices. Each chosen interest or topic is stored as one row (IsSelected true)
    /// in NewsInterests or NewsTopicsItems, with the Id, Title, Name, Image and Order of the
    /// Interests or Topics item it was chosen from; items not chosen have no row.
    /// </summary>
    public static class NewsChoices
    {
        public static async Task<ObservableCollection<ManageSettings>> LoadAsync<TItem, TChoice>(ICommonRepo repo)
            where TItem : InterstItems, new() where TChoice : ManageSettings, new()
        {
            var chosen = await ChosenIdsAsync<TChoice>(repo);
            string imageDirectory = Path.Combine(FileSystem.AppDataDirectory, "MediaFiles");
            return new ObservableCollection<ManageSettings>((await repo.GetAllDataAsync<TItem>())
                .OrderBy(i => i.Order).ThenBy(i => i.Title)
                .Select(i => new ManageSettings
                {
                    Id = i.Id,
                    Name = i.Name,
                    Title = i.Title,
                    Image = string.IsNullOrEmpty(i.Image) ? string.Empty : Path.Combine(imageDirectory, i.Image),
                    Order = i.Order,
                    AppSpecific = i.AppSpecific,
                    Updated = i.Updated,
                    IsSelected = chosen.Contains(i.Id),
                }));
        }

        public static async Task SaveAsync<TChoice>(ICommonRepo repo, IEnumerable<ManageSettings> items)
            where TChoice : ManageSettings, new()
        {
            await repo.TruncateTableAsync<TChoice>();
            foreach (var item in items.Where(i => i.IsSelected))
            {
                await repo.InsertDataAsync(new TChoice
                {
                    Id = item.Id,
                    Name = item.Name,
                    Title = item.Title,
                    Image = Path.GetFileName(item.Image),
                    Order = item.Order,
                    AppSpecific = item.AppSpecific,
                    Updated = item.Updated,
                    IsSelected = true,
                });
            }
        }

        /// <summary>The Ids stored as chosen in a My News table.</summary>
        public static async Task<HashSet<string>> ChosenIdsAsync<TChoice>(ICommonRepo repo) where TChoice : ManageSettings, new() =>
            (await repo.GetAllDataAsync<TChoice>()).Where(c => c.IsSelected).Select(c => c.Id).ToHashSet();
    }
}
