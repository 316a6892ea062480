/*
 * Answers file queries relative to a fixed root directory by joining each given path to the root
 * with Path.Combine. Path.Combine returns its second argument unchanged when that argument is
 * rooted, so an absolute path is used as given.
 */
using System;
using System.IO;

class RootedFileSystem : FileSystem
{
    string _path;

    public RootedFileSystem(string path)
    {
        _path = path;
    }

    public string GetRootPath()
    {
        return _path;
    }

    public virtual bool FileExists(string file)
    {
        return File.Exists(Path.Combine(_path, file));
    }
    public virtual bool DirectoryExists(string directory)
    {
        return Directory.Exists(Path.Combine(_path, directory));
    }

    public virtual Stream OpenRead(string path)
    {
        return File.OpenRead(Path.Combine(_path, path));
    }

    public virtual DateTime GetLastWriteTime(string path)
    {
        return File.GetLastWriteTime(Path.Combine(_path, path));
    }
}
