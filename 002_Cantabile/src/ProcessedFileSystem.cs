/*
 * Extends a rooted file system so that a name with a .svg or .svgz sibling counts as existing.
 * Opening such a name first runs the external resvg tool on that source in the root directory with
 * a 256 pixel width, then reads the plain name through the base class. The tool's stdout and
 * stderr go into one buffer that is logged; a nonzero exit code logs it and throws
 * InvalidOperationException.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

sealed class ProcessedFileSystem : RootedFileSystem
{
    public ProcessedFileSystem(string root) : base(root)
    {
    }

    public override bool FileExists(string file)
    {
        return base.FileExists(file) ||
            base.FileExists(file + ".svg") ||
            base.FileExists(file + ".svgz");
    }

    public override Stream OpenRead(string stream)
    {
        // Conversion runs on every open while a source exists, even if the plain file is already
        // present.
        if (base.FileExists(stream + ".svg") || base.FileExists(stream + ".svgz"))
            ExportSVGToPNG(stream);

        return base.OpenRead(stream);
    }

    void ExportSVGToPNG(string stream)
    {
        var data = new OutputCollector();
        var proc = new Process();
        data.Output = new StringBuilder();

        // Locate the file
        string source;

        // .svg wins when both sources exist; a .svgz path gets a compress: prefix in the tool
        // argument.
        if (FileExists(stream + ".svg"))
        {
            source = Path.Combine(GetRootPath(), stream + ".svg");
        }
        else
        {
            source = "compress:" + Path.Combine(GetRootPath(), stream + ".svgz");
        }

        try
        {
            proc.StartInfo.FileName = @"Extensions\resvg.exe";
            proc.StartInfo.WorkingDirectory = GetRootPath();
            proc.StartInfo.Arguments = "--width 256 " + "\"" + source + "\"";
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.EnableRaisingEvents = false;

            proc.OutputDataReceived += data.OnOutputReceived;
            proc.ErrorDataReceived += data.OnErrorReceived;

            proc.Start();
            // Reading starts after Start and before WaitForExit so the redirected pipes drain
            // while the process runs.
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            proc.WaitForExit();

            var stdout = data.Output.ToString();
            if (proc.ExitCode != 0)
            {
                AppLogger.LogErrorMessage($"Failed to convert {source} to PNG\nExit Code: {proc.ExitCode}\nStd Output:\n{stdout}");
                throw new InvalidOperationException($"Failed to convert {source} to PNG");
            }

            AppLogger.Log($"Converted {source} to PNG\nOutput:\n{stdout}");
        }
        finally
        {
            // Releases the process handle whether conversion succeeded or threw.
            proc.Close();
        }
    }

    sealed class OutputCollector
    {
        public StringBuilder Output;

        internal void OnOutputReceived(object sender, DataReceivedEventArgs e)
        {
            Output.AppendLine(e.Data);
        }

        internal void OnErrorReceived(object sender, DataReceivedEventArgs e)
        {
            Output.AppendLine(e.Data);
        }
    }
}
