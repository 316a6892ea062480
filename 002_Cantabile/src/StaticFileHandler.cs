/*
 * Serves files from a file system for GET requests. The request path is mapped to a file, which is
 * streamed back with its last write time and a MIME type looked up from its path. Requests with
 * other methods, and paths that resolve to nothing, get no response from here.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using App;

internal sealed class StaticFileHandler : IAsyncCommand, IEventSource
{
    FileSystem _fileSystem;

    /// <summary>
    /// Tried in order inside a directory path, and the first existing file wins.
    /// </summary>
    public string[] defaultDocuments = new string[]
    {
    	"index.html"
    };
    public string[] defaultExtensions = new string[]
    {
    	".html"
    };

    public StaticFileHandler(string root)
    {
        _fileSystem = new RootedFileSystem(root);
    }

    public StaticFileHandler(FileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public async Task ExecuteAsync(HttpExchange ctx)
    {
    	string overridePath = null;
        // The method check ignores case, so "get" also matches.
        if (string.Compare("GET", ctx.GetRequest().HttpMethod, true) == 0)
    	{
    		overridePath = ResolveFilePath(ctx);
    		if (overridePath != null)
    		{
    			using (var fs = _fileSystem.OpenRead(overridePath))
    			{
                    await StaticFileExtensions.WriteStreamAsync(ctx, fs, _fileSystem.GetLastWriteTime(overridePath), MimeTypes.GetMimeType(overridePath), true);
    			}
    		}
    	}
    }

    string ResolveFilePath(HttpExchange ctx)
    {
    	var path = ctx.Path;
    	// The leading slash is dropped and separators are converted, so the path becomes relative
    	// to the file system root.
    	if (path.StartsWith("/"))
    		path = path.Substring(1);

        if (Path.DirectorySeparatorChar != '/')
            path = path.Replace('/', Path.DirectorySeparatorChar);

        // Exact path
        if (_fileSystem.FileExists(path))
        	return path;

        // Directory path
        if (_fileSystem.DirectoryExists(path))
        {
        	// Redirect missing trailing slash
        	if (!ctx.OriginalPath.EndsWith("/"))
        	{
        		// A directory requested without a trailing slash is redirected, for example /docs
        		// to /docs/. Returning null keeps the handler from also writing a file.
        		ctx.Redirect(ctx.OriginalPath + "/", true);
        		return null;
        	}

        	foreach (var i in defaultDocuments)
        	{
        		var combined = Path.Combine(path, i);
        		if (_fileSystem.FileExists(combined))
        			return combined;
        	}
        }
        // Look for file with supported extensions
        else if (string.IsNullOrEmpty (Path.GetExtension(path)))
        {
        	// Only extensionless paths get default extensions appended, so about becomes
        	// about.html.
        	foreach (var i in defaultExtensions)
        	{
        		if (_fileSystem.FileExists (path + i))
    			{
            		return path + i;
    			}
        	}
        }

        return null;
    }
}
