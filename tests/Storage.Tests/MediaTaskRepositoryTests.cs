using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.JsonStorage;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Models;
using Brilenex.OperatingSystem.IO;
using Brilenex.Storage;
using Brilenex.Storage.Builders;
using Brilenex.Storage.Models;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// Runs in the AppData collection, one test at a time, with the XDG folders under Root.
    /// </summary>
    public class MediaTaskRepositoryTests : AppDataTest
    {
        private readonly string _dbPath;

        public MediaTaskRepositoryTests()
        {
            // The repository does not create its folder.
            _dbPath = new RepositoryPathBuilder().GetPath();
            Directory.CreateDirectory(Path.GetDirectoryName(_dbPath));
        }

        /// <summary>
        /// A new instance each call; reads through a fresh one show what was stored, not state held
        /// in memory.
        /// </summary>
        private MediaTaskRepository NewRepository() =>
            new MediaTaskRepository(new MediaContextFactory(new RepositoryPathBuilder()), new MediaTaskConditionBuilder());

        /// <summary>
        /// The thumbnail and watch URLs are built from the id, so each id gives distinct URLs.
        /// </summary>
        private static MediaSourceInfo Video(string id, string title = "Song", double seconds = 200) =>
            new MediaSourceInfo(id, title, "uploader", TimeSpan.FromSeconds(seconds), "http://i.example/" + id + ".jpg",
                "https://video.example/watch?v=" + id, MediaSourceType.Video);

        /// <summary>
        /// Counts raw rows, children included, without going through the repository.
        /// </summary>
        private long CountRows()
        {
            using (var connection = new SQLiteConnection("Data Source=" + _dbPath))
            {
                connection.Open();
                using (var command = new SQLiteCommand("select count(*) from MediaTaskEntity", connection))
                    return (long)command.ExecuteScalar();
            }
        }

        [SQLiteFact]
        public async Task AddsUpdatesListsAndDeletesTasksWithChildren()
        {
            var repository = NewRepository();
            // Two children; ConversionParameters(false) is the IsHd false that is checked on the
            // child.
            var playlist = await repository.AddAsync(new MediaSourceInfo("PL1", "Mix", "uploader", TimeSpan.Zero, null,
                "https://video.example/playlist?list=PL1", MediaSourceType.Playlist, new[] { Video("a1"), Video("a2") }),
                ConversionFormat.Mp3, new ConversionParameters(false));
            var single = await repository.AddAsync(Video("b1"), ConversionFormat.Mp4, new ConversionParameters());
            var collection = await repository.AddAsync("Favourites", "/home/u/Music/Favourites");
            var child = playlist.Children.First().Id;

            await repository.UpdateStatusAsync(child, MediaTaskStatus.Download);
            await repository.UpdateStateAsync(child, MediaTaskState.Error);
            await repository.UpdateErrorAsync(child, "Connection lost");
            // 90.5 seconds checks that a fractional duration survives storage.
            await repository.UpdateAsync(single.Id, Video("b1", "Renamed", 90.5));
            // After the move the single is no longer a top-level task.
            await repository.UpdateParentAsync(single.Id, collection.Id);

            var all = await NewRepository().GetAllAsync();
            var list = all.Single(t => t.Type == MediaTaskType.Playlist);
            var updated = list.Children.Single(t => t.Id == child);
            var moved = all.Single(t => t.Type == MediaTaskType.CustomCollection).Children.Single();
            // Two top-level tasks: the playlist and the collection holding the moved single.
            Assert.Equal(2, all.Count);
            // The child takes its type as Single and its format and HD flag from the playlist.
            Assert.Equal(new object[] { MediaTaskType.Single, MediaTaskStatus.Download, MediaTaskState.Error, "Connection lost", false, ConversionFormat.Mp3 },
                new object[] { updated.Type, updated.Status, updated.State, updated.ErrorMessage, updated.ConversionParameters.IsHd, updated.ConversionFormat });
            Assert.Equal(new object[] { "Renamed", 90.5, MediaTaskType.Single, ConversionFormat.Mp4 },
                new object[] { moved.Title, moved.Duration.TotalSeconds, moved.Type, moved.ConversionFormat });

            // Deleting the playlist deletes its two videos too.
            await repository.DeleteAsync(list.Id);

            Assert.Equal(MediaTaskType.CustomCollection, (await repository.GetAllAsync()).Single().Type);
            // Five rows (playlist, a1, a2, b1, collection) less three deleted leaves two.
            Assert.Equal(2, CountRows());
        }

        [SQLiteFact]
        public async Task ImportsOldJsonHistory()
        {
            // The file is written by hand, so the folder must exist first.
            var appData = Directory.CreateDirectory(new DirectoryProvider().GetAppDataFolder()).FullName;
            File.WriteAllText(Path.Combine(appData, "downloads.json"), DownloadsJson);
            var storage = new JsonStorageProvider(new DirectoryProvider(), new FileProvider());
            var repository = NewRepository();

            // Each top-level item keeps its own format and HD flag; children come along with their
            // parent.
            foreach (var item in storage.GetItems())
                await repository.AddAsync(item, item.ConversionFormat, new ConversionParameters(item.IsHd));
            // Afterwards GetItems returns null, as checked at the end.
            storage.RemoveStorage();

            var all = await repository.GetAllAsync();
            var video = all.Single(t => t.Type == MediaTaskType.Single);
            var playlist = all.Single(t => t.Type == MediaTaskType.Playlist);
            var paused = playlist.Children.Single(t => t.MediaId == "c1");
            var failed = playlist.Children.Single(t => t.MediaId == "c2");
            // "Ready" maps to Done/Ok; "00:03:25" is 205 s; the title is the item's Name, not the
            // description's Title.
            Assert.Equal(new object[] { "Sunrise", MediaTaskStatus.Done, MediaTaskState.Ok, "/home/u/Music/Sunrise.mp3", 205.0, ConversionFormat.Mp3, true },
                new object[] { video.Title, video.Status, video.State, video.FilePath, video.Duration.TotalSeconds, video.ConversionFormat, video.ConversionParameters.IsHd });
            // A "Downloading" playlist maps to Wait/Ok and keeps both children.
            Assert.Equal(new object[] { "Road Mix", MediaTaskStatus.Wait, MediaTaskState.Ok, 2 },
                new object[] { playlist.Title, playlist.Status, playlist.State, playlist.Children.Count });
            // "Paused" maps to Wait with state Pause.
            Assert.Equal(new object[] { MediaTaskStatus.Wait, MediaTaskState.Pause }, new object[] { paused.Status, paused.State });
            // "Downloading" with a LastErrorMessage maps to Wait/Error and keeps the message.
            Assert.Equal(new object[] { MediaTaskStatus.Wait, MediaTaskState.Error, "HTTP 403" }, new object[] { failed.Status, failed.State, failed.ErrorMessage });
            Assert.Null(storage.GetItems());
        }

        /// <summary>
        /// Json.NET type-named layout ($type/$values) on each level, children included; the first
        /// item has an empty child list.
        /// </summary>
        private const string DownloadsJson = @"{
  ""$type"": ""System.Collections.ObjectModel.ObservableCollection`1[[Downloader.Models.DownloadItem, Downloader]], System"",
  ""$values"": [
    {
      ""$type"": ""Downloader.Models.DownloadItem, Downloader"",
      ""Name"": ""Sunrise"",
      ""Format"": ""Mp3"",
      ""Hd"": true,
      ""TargetDirectory"": ""/home/u/Music"",
      ""TagsEdited"": false,
      ""Id"": ""v1"",
      ""Description"": { ""$type"": ""Downloader.Models.VideoDescription, Downloader"", ""Title"": ""Sunrise (Official Video)"",
        ""PreviewUrl"": ""https://i.example/v1.jpg"", ""Duration"": ""00:03:25"", ""Size"": 3281000, ""Date"": ""2021-03-04T05:06:07Z"", ""Artist"": ""Dawn"", ""Id"": ""v1"" },
      ""DownloadUrl"": ""https://video.example/watch?v=v1"",
      ""ReadyPath"": ""/home/u/Music/Sunrise.mp3"",
      ""Status"": ""Ready"",
      ""Children"": { ""$type"": ""System.Collections.ObjectModel.ObservableCollection`1[[Downloader.Models.DownloadItem, Downloader]], System"", ""$values"": [] }
    },
    {
      ""$type"": ""Downloader.Models.DownloadItem, Downloader"",
      ""Name"": ""Road Mix"",
      ""Format"": ""Mp3"",
      ""Hd"": false,
      ""Id"": ""PL7"",
      ""Description"": { ""$type"": ""Downloader.Models.VideoDescription, Downloader"", ""Title"": ""Road Mix"", ""PreviewUrl"": null,
        ""Duration"": ""00:00:00"", ""Size"": 0, ""Date"": ""2021-03-05T08:00:00Z"", ""Id"": ""PL7"" },
      ""DownloadUrl"": ""https://video.example/playlist?list=PL7"",
      ""ReadyPath"": null,
      ""Status"": ""Downloading"",
      ""Children"": {
        ""$type"": ""System.Collections.ObjectModel.ObservableCollection`1[[Downloader.Models.DownloadItem, Downloader]], System"",
        ""$values"": [
          { ""$type"": ""Downloader.Models.DownloadItem, Downloader"", ""Name"": ""First"", ""Format"": ""Mp3"", ""Hd"": false, ""Id"": ""c1"",
            ""DownloadUrl"": ""https://video.example/watch?v=c1"", ""ReadyPath"": null, ""Status"": ""Paused"" },
          { ""$type"": ""Downloader.Models.DownloadItem, Downloader"", ""Name"": ""Second"", ""Format"": ""Mp3"", ""Hd"": false, ""Id"": ""c2"",
            ""DownloadUrl"": ""https://video.example/watch?v=c2"", ""ReadyPath"": null, ""Status"": ""Downloading"", ""LastErrorMessage"": ""HTTP 403"" }
        ]
      }
    }
  ]
}";
    }
}
