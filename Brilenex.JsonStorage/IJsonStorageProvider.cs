/*
 * Contract for reading stored media items as flattened records and deleting the storage.
 */
using System.Collections.Generic;
using Brilenex.JsonStorage.Models;

namespace Brilenex.JsonStorage;

public interface IJsonStorageProvider
{
    IReadOnlyCollection<JsonMediaSourceInfo>? GetItems();

    void RemoveStorage();
}
