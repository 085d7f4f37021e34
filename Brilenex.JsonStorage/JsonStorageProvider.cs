/*
 * Reads a JSON download list from a fixed file name in the app-data folder, deserializes it into
 * the JsonStorage model and flattens it with ToJsonMediaSourceInfo. Every early exit in GetItems
 * returns null, so a missing file, a faulted read, blank text and an empty list all look the same
 * to callers. RemoveStorage deletes that same path through ActionHelper.SafeCall.
 */
using System.Collections.Generic;
using System.Linq;
using Brilenex.Framework;
using Brilenex.JsonStorage.Extensions;
using Brilenex.JsonStorage.Models;
using Brilenex.OperatingSystem.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Brilenex.JsonStorage;

public class JsonStorageProvider : IJsonStorageProvider
{
    private const string OldJsonFileName = "downloads.json";
    private readonly IFileProvider _fileProvider;
    private readonly string _jsonFilePath;

    /// <summary>
    /// Ignore lets the "$type"/"$values" keys bind as ordinary properties wherever they appear;
    /// DateParseHandling.None keeps dates as strings until the converter reads them as UTC.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSerializerSettings = new()
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = { new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal } }
    };

    public JsonStorageProvider(IDirectoryProvider directoryProvider, IFileProvider fileProvider)
    {
        _fileProvider = fileProvider;
        // The path is fixed at construction, so GetItems and RemoveStorage always act on the same
        // file.
        _jsonFilePath = Path.Combine(directoryProvider.GetAppDataFolder(), OldJsonFileName);
    }

    public IReadOnlyCollection<JsonMediaSourceInfo>? GetItems()
    {
        if (!_fileProvider.FileExists(_jsonFilePath))
            return null;

        var contentResult = _fileProvider.ReadAllText(_jsonFilePath);
        if (contentResult.IsFaulted)
            return null;

        var content = contentResult.Value;
        if (content.IsNullOrWhiteSpace())
            return null;

        // Deserializing with the shared settings means dates inside nested descriptions also pass
        // through the UTC-assuming converter.
        var jsonStorage = JsonConvert.DeserializeObject<Models.JsonStorage>(content, JsonSerializerSettings);
        if (jsonStorage == null)
            return null;

        var jsonStorageInfo = jsonStorage.ToJsonMediaSourceInfo();
        if (jsonStorageInfo == null)
            return null;

        // Copying to an array gives callers a collection separate from the list the extension
        // built.
        return jsonStorageInfo.ToArray();
    }

    public void RemoveStorage()
    {
        ActionHelper.SafeCall(() => _fileProvider.FileDelete(_jsonFilePath));
    }
}
