/*
 * Serves files requested under the "/:/" path prefix. The file name is looked up first beside the
 * current song's file and then in a list of fallback directories. Files whose path does not end in
 * ".pdf" are streamed as they are. For PDFs, a request without a "page" query gets JSON document
 * info parsed from the info tool's text output, and a request with a page gets the rendering
 * tool's standard output streamed as the body. The ETag comes from the file's last-write time and
 * all query parameters, and the tool location is found in the Windows registry and cached
 * statically.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using App;
using Topten.JsonKit;

internal sealed partial class PdfInfoHandler : IAsyncCommand, IEventSource
{
    /// <summary>
    /// Fallback directories are searched in array order after the current song's folder, so the
    /// earlier directory wins when two hold the same name.
    /// </summary>
    string[] _paths;
    /// <summary>
    /// Shared by every instance through FindPdfToolPath. Null means no search has run or none found
    /// a tool, so a failed search repeats on the next call.
    /// </summary>
    static string _cachedPopplerUtils;

    public PdfInfoHandler(string[] paths)
    {
        _paths = paths;
    }

    /// <summary>
    /// Returns the first existing path and throws a 404 HttpException when none exists. Example:
    /// for "a.pdf" with the song at C:\Songs\x.song, C:\Songs\a.pdf is tried before each fallback
    /// path.
    /// </summary>
    string _FindFile(string file)
    {
        // default path
        var defaultBasePath = AppHost.GetInstance().GetCurrentSong()?.GetFilePath();
        // With no current song, or one without a file path, only the fallback paths are searched.
        if (defaultBasePath != null)
        {
            var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(defaultBasePath), file);
            if (SafeIo.FileExists(path))
                return path;
        }

        // Look in each of the fallback paths
        foreach (var path in _paths)
        {
            var full = System.IO.Path.Combine(path, file);
            if (SafeIo.FileExists(full))
                return full;
        }

        // Give up
        throw new HttpException(404, "File not found: " + file);
    }

    public async Task ExecuteAsync(HttpExchange ctx)
    {
        // Requests outside the prefix return without any response being written here.
        if (!ctx.Path.StartsWith("/:/"))
            return;
        // Any path containing ".." is rejected before it is combined with a base directory.
        if (ctx.Path.Contains(".."))
            throw new HttpException(400, "Bad path");

        // Substring(3) drops the three-character "/:/" prefix, so "/:/scores/a.pdf" becomes
        // "scores/a.pdf".
        string file = _FindFile(ctx.Path.Substring(3));
        var modified = File.GetLastWriteTimeUtc(file);
        // The tag covers the modified time and every query parameter, so each page and scale of
        // one file gets its own tag.
        var eTag = _MakeETagFromPublicCachingParameters(modified, ctx.QueryParameters);
        // A client already holding this tag gets a bodiless 304, and no tool is run.
        if (ctx.GetRequest().Headers["If-None-Match"] == eTag)
        {
            ctx.GetResponse().StatusCode = 304;
            ctx.Close2();
            return;
        }

        // Not a pdf, serve it
        if (!file.EndsWith(".pdf"))
        {
            // The three headers set here are the same three the JSON info response sets.
            using (var input = File.OpenRead(file))
            {
                ctx.GetResponse().Headers[StringDecoder.GetString(1409973868)] = StringDecoder.GetString(1410059537);
                ctx.GetResponse().Headers[StringDecoder.GetString(1409973906)] = StringDecoder.GetString(1409973943);
                ctx.GetResponse().Headers[StringDecoder.GetString(1409973966)] = StringDecoder.GetString(1410059537);

                await StaticFileExtensions.WriteStreamAsync(ctx, input, modified, MimeTypes.GetMimeType(file), true);
                return;
            }
        }

        // Passing false reuses a previously cached path without reading the registry again.
        var pdfTool = FindPdfToolPath(false);
        if (pdfTool == null)
            throw new HttpException(500, "Failed to find pdfinfo tool from poppler utils");

        int? requestedPage = null;
        if (ctx.QueryParameters["page"] != null)
        {
            // A page value that is not an integer gives 400.
            if (!int.TryParse(ctx.QueryParameters["page"], out var p))
                throw new HttpException(400, "Invalid page number");
            requestedPage = p;
        }

        // TryParse writes 0 on failure, but that case throws, so the value is either 300
        // (parameter absent) or the parsed scale.
        int scale = 300;
        if (ctx.QueryParameters["scale"] != null && !int.TryParse(ctx.QueryParameters["scale"], out scale))
            throw new HttpException(400, "Invalid scale");

        // No page requested, return the document info
        if (!requestedPage.HasValue)
        {
            // No page means document info, serialized as UTF-8 JSON and sent with the same ETag so
            // later 304 checks match.
            PdfInfo info = await GetPdfInfoAsync(pdfTool, file);
            var data = Encoding.UTF8.GetBytes(Json.Format(info, JsonOptions.None));
            var response = ctx.GetResponse();
            response.ContentEncoding = Encoding.UTF8;
            response.ContentType = StringDecoder.GetString(1409973779);
            // Length is the encoded byte count, not the character count, since non-ASCII metadata
            // takes more than one byte per character.
            response.ContentLength64 = data.Length;
            response.Headers[StringDecoder.GetString(1409973795)] = eTag;
            response.Headers["Cache-Control"] = "public, max-age=3600";
            response.Headers["Last-Modified"] = modified.ToString("f");
            response.Headers[StringDecoder.GetString(1409973868)] = StringDecoder.GetString(1410059537);
            response.Headers[StringDecoder.GetString(1409973906)] = StringDecoder.GetString(1409973943);
            response.Headers[StringDecoder.GetString(1409973966)] = StringDecoder.GetString(1410059537);
            await response.OutputStream.WriteAsync(data, 0, data.Length);
            ctx.Close2();
            return;
        }

        // The requested page number is appended to two arguments and the scale to a third. The
        // file path is wrapped in quotes so spaces in it stay inside one argument.
        var psi = new System.Diagnostics.ProcessStartInfo();
        psi.FileName = pdfTool;
        psi.Arguments = string.Join(" ",
            StringDecoder.GetString(1409974003),
            StringDecoder.GetString(1409970436),
            StringDecoder.GetString(1409970452),
            StringDecoder.GetString(1409970470),
            StringDecoder.GetString(1409970488),
            StringDecoder.GetString(1409970512),
            $"{StringDecoder.GetString(1409970540)}{requestedPage}",
            $"{StringDecoder.GetString(1409970561)}{requestedPage}",
            $"{StringDecoder.GetString(1409970583)}{scale}",
            StringDecoder.GetString(1409970590),
            $"\"{file}\"");
        // Shell execution must be off for standard output and error to be redirected.
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        psi.CreateNoWindow = true;
        var process = System.Diagnostics.Process.Start(psi);

        if (process==null)
            throw new System.Exception("Failed to start pdftoppm process");

        try
        {
            // Write info
            var context = ctx.GetResponse();
            // Status and headers are set before copying begins, because the body streams as soon
            // as the tool writes.
            context.StatusCode = 200;
            context.ContentType = StringDecoder.GetString(1409970609);
            context.Headers[StringDecoder.GetString(1409973795)] = eTag;
            context.Headers["Cache-Control"] = "public, max-age=3600";
            context.Headers["Last-Modified"] = modified.ToString("f");

            // Copy stderr to nowhere 
            _ = process.StandardError.BaseStream.CopyToAsync(System.IO.Stream.Null);

            // Stdout to response
            await process.StandardOutput.BaseStream.CopyToAsync(context.OutputStream);
            // Exit is awaited only after stdout has been fully copied. A nonzero exit code then
            // throws even though image bytes may already have been sent, and stderr is drained in
            // the background meanwhile so the tool cannot block on a full error pipe.
            await process.WaitForExitAsync();
            if (process.ExitCode != 0)
            {
                throw new Exception($"PDFToPPM process failed with exit code {process.ExitCode}");
            }

        }
        finally
        {
            if (process!=null)
            {
                // Runs whether streaming succeeded or threw, so the process object is always
                // disposed.
                process.Dispose();
            }
        }

        // Reached only on success; an exception skips the close and propagates to the caller.
        ctx.Close2();
    }

    /// <summary>
    /// Non-null keys are sorted and joined with their values, then prefixed with the modified time
    /// in ticks and hashed with SHA-256. The first 24 hex characters are lowercased and quoted.
    /// Sorting makes "?page=2&amp;scale=150" and "?scale=150&amp;page=2" give one tag.
    /// </summary>
    static string _MakeETagFromPublicCachingParameters(DateTime modified, NameValueCollection query)
    {
        string queryString = string.Join(StringDecoder.GetString(1410059529),
            query.AllKeys
                .Where(k => k != null)
                .OrderBy(k => k)
                .Select(k => k + StringDecoder.GetString(1410014117) + query[k]));

        var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{modified.Ticks}{StringDecoder.GetString(1409970651)}{queryString}"));
        return "\"" + Convert.ToHexString(hash).Substring(0, 24).ToLowerInvariant() + "\"";
    }

    /// <summary>
    /// String fields stay null when the info output has no matching line, and PageCount stays 0.
    /// </summary>
    private struct PdfInfo
    {
        [Json("pageCount")]
        public int PageCount;

        [Json("title")]
        public string Title;

        [Json("author")]
        public string Author;

        [Json("subject")]
        public string Subject;

        [Json("keywords")]
        public string Keywords;

        [Json("creator")]
        public string Creator;

        [Json("producer")]
        public string Producer;

        [Json("creationDate")]
        public string CreationDate;

        [Json("modDate")]
        public string ModDate;

        [Json("pageSizes")]
        public IReadOnlyList<PageSize> PageSizes;
    }

    /// <summary>
    /// Rotation stays 0 when the output has no rotation line for that page.
    /// </summary>
    private struct PageSize
    {
        [Json("width")]
        public double Width;

        [Json("height")]
        public double Height;

        [Json("rotation")]
        public int Rotation;
    }

    /// <summary>
    /// Each subkey of the listed HKLM keys whose name parses as a Version supplies an
    /// InstallLocation. The highest version with an existing candidate wins. Returns null when
    /// nothing is found, and bypassCache forces a fresh search.
    /// </summary>
    public static string FindPdfToolPath(bool bypassCache=false)
    {
        // Already found?
        if (_cachedPopplerUtils != null && !bypassCache)
            return _cachedPopplerUtils;

        var keys = new string[] {
            StringDecoder.GetString(1409970659),
            StringDecoder.GetString(1409970684),
            StringDecoder.GetString(1409970217),
            StringDecoder.GetString(1409970258),
        };

        string bestPath = null;
        Version bestVersion = null;
        bool bestPreferred = false;
        foreach (var i in keys)
        {
            var reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(i);
            if (reg == null)
                continue;

            foreach (var v in reg.GetSubKeyNames())
            {
                if (!Version.TryParse(v, out var version))
                    continue;

                var key = reg.OpenSubKey(v);
                if (key == null)
                    continue;

                var installLocation = key.GetValue("InstallLocation") as string;
                if (String.IsNullOrEmpty(installLocation))
                    continue;

                // This is the parent of InstallLocation, so candidates are resolved beside the
                // install folder rather than inside it.
                var basePath = System.IO.Path.GetDirectoryName(installLocation);

                var candidates = new(string path, bool preferOver64Bit)[]
                {
                    (System.IO.Path.Combine(basePath, StringDecoder.GetString(1409970322)), true),
                    (System.IO.Path.Combine(basePath, StringDecoder.GetString(1409970343)), false),
                };

                // The break keeps only the first existing candidate per version, so the second is
                // used only when the first is absent.
                foreach (var c in candidates)
                {
                    if (File.Exists(c.path))
                    {
                        // Example: entries at 22.1 and 23.8 give 23.8. Two entries at 23.8 from
                        // different keys let a preferred candidate replace a non-preferred one,
                        // but never the reverse.
                        if (bestVersion == null || version > bestVersion || (version == bestVersion && c.preferOver64Bit && !bestPreferred))
                        {
                            bestPath = c.path;
                            bestVersion = version;
                            bestPreferred = c.preferOver64Bit;
                        }
                        break;
                    }
                }

            }

        }

        // The assignment caches the result, including a null result.
        return _cachedPopplerUtils = bestPath;
    }

    /// <summary>
    /// Runs the info tool from the rendering tool's folder and reads its whole text output. Regex
    /// patterns then fill PdfInfo. Throws when the process can't start or exits nonzero.
    /// </summary>
    static async Task<PdfInfo> GetPdfInfoAsync(string pdfTool, string file)
    {
        // The info tool is looked for beside the tool FindPdfToolPath found.
        var psi = new System.Diagnostics.ProcessStartInfo();
        psi.FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(pdfTool), ResourceString.Placeholder("PdfInfoHandler.InfoTool"));
        psi.Arguments = $"{ResourceString.Placeholder("PdfInfoHandler.InfoArguments")} \"{file}\"";
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        psi.CreateNoWindow = true;
        using (var process = System.Diagnostics.Process.Start(psi))
        {
            if (process == null)
                throw new System.Exception("Failed to start pdfinfo process");

            // Draining stderr concurrently keeps the tool from stalling while stdout is read to
            // the end.
            _ = process.StandardError.BaseStream.CopyToAsync(System.IO.Stream.Null);
            var output = await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();
            if (process.ExitCode != 0)
                throw new Exception($"PDFInfo process failed with exit code {process.ExitCode}");

            var info = new PdfInfo();
            // A missing or unparsable page count leaves PageCount at 0.
            int.TryParse(ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.PagesPattern")), out info.PageCount);
            info.Title = ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.TitlePattern"));
            info.Author = ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.AuthorPattern"));
            info.Subject = ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.SubjectPattern"));
            info.Keywords = ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.KeywordsPattern"));
            info.Creator = ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.CreatorPattern"));
            info.Producer = ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.ProducerPattern"));
            info.CreationDate = ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.CreationDatePattern"));
            info.ModDate = ExtractMatch(output, ResourceString.Placeholder("PdfInfoHandler.ModDatePattern"));

            // One size line (width, height) and one rotation line per page, in page order.
            var sizes = Regex.Matches(output, ResourceString.Placeholder("PdfInfoHandler.PageSizePattern"), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var rotations = Regex.Matches(output, ResourceString.Placeholder("PdfInfoHandler.PageRotationPattern"), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var pageSizes = new List<PageSize>();
            // Size matches drive the loop and rotations pair with them by index. Width and height
            // parse with invariant culture so a decimal point reads the same under every locale.
            for (int i = 0; i < sizes.Count; i++)
            {
                var size = new PageSize();
                double.TryParse(sizes[i].Groups[1].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out size.Width);
                double.TryParse(sizes[i].Groups[2].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out size.Height);
                if (i < rotations.Count)
                    int.TryParse(rotations[i].Groups[1].Value, out size.Rotation);
                pageSizes.Add(size);
            }
            info.PageSizes = pageSizes;
            return info;
        }
    }

    /// <summary>
    /// Gives the first match's first capture group trimmed, or null on no match. The pattern is
    /// case-insensitive, with ^ and $ matching at each line.
    /// </summary>
    internal static string ExtractMatch(string input, string pattern)
    {
        var match = Regex.Match(input, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
        if (!match.Success)
            return null;
        return match.Groups[1].Value.Trim();
    }
}
