/*
 * Immutable, flattened record for one stored media item, built by ToJsonMediaSourceInfo. The
 * constructor replaces missing optional inputs with defaults, so Entries is never null and IsHd,
 * Duration and Added always hold a value.
 */
using System;
using System.Collections.Generic;
using Brilenex.Convert.Models;
using Brilenex.JsonStorage.Enums;
using Brilenex.MediaSources.Enums;

namespace Brilenex.JsonStorage.Models;

public class JsonMediaSourceInfo
{
    public string Id { get; }

    public string Title { get; }

    public string? Uploader { get; }

    public TimeSpan Duration { get; }

    public string? PreviewUrl { get; }

    public string? Url { get; }

    public MediaSourceType Type { get; }

    public IReadOnlyCollection<JsonMediaSourceInfo> Entries { get; }

    public bool IsHd { get; }

    public DownloadStatus DownloadStatus { get; }

    public string? LastError { get; }

    public string? ReadyPath { get; }

    public DateTime Added { get; }

    public ConversionFormat ConversionFormat { get; }


    public JsonMediaSourceInfo(
        string id,
        string title,
        string? uploader,
        TimeSpan? duration,
        string? previewUrl,
        string? url,
        MediaSourceType type,
        IReadOnlyCollection<JsonMediaSourceInfo>? entries,
        bool? isHd,
        DownloadStatus downloadStatus,
        string? readyPath,
        string? lastError,
        DateTime? added,
        ConversionFormat conversionFormat)
    {
        Id = id;
        Title = title;
        Uploader = uploader;
        Duration = duration ?? TimeSpan.Zero;
        PreviewUrl = previewUrl;
        Url = url;
        Type = type;
        // Entries is non-null even for leaf videos, because the extension passes null when an item
        // has no children.
        Entries = entries ?? new JsonMediaSourceInfo[0];
        IsHd = isHd ?? false;
        DownloadStatus = downloadStatus;
        ReadyPath = readyPath;
        LastError = lastError;
        // Added falls back to the current local time, so a record built without a description gets
        // its construction time rather than a stored date.
        Added = added ?? DateTime.Now;
        ConversionFormat = conversionFormat;
    }
}
