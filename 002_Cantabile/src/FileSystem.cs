using System;
using System.IO;

/// <summary>
/// The files a static file handler serves: a folder on disk (RootedFileSystem) or a zip file
/// </summary>
interface FileSystem
{
    bool FileExists(string path);
    bool DirectoryExists(string path);
    Stream OpenRead(string path);
    DateTime GetLastWriteTime(string path);
}
