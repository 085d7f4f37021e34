namespace Brilenex.OperatingSystem.Info
{
    /// <summary>
    /// Free space of the drive that holds a folder.
    /// </summary>
    public interface IDiskFreeSpaceProvider
    {
        /// <summary>
        /// Gets the bytes free to the current user on the drive of <paramref name="folderName"/>;
        /// false when it cannot be read.
        /// </summary>
        bool DriveFreeBytes(string folderName, out ulong freeBytes);
    }
}
