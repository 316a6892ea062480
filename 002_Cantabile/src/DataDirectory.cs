using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

/// <summary>
/// Holds the optional data root. Once it is set, lookups resolve inside it instead of the per-user
/// and machine-wide folders.
/// </summary>
internal static class DataDirectory
{
	private static string _profileRoot;

	/// <summary>
	/// Length of the root token that ToRootRelativePath writes and ExpandRootToken strips; it must
	/// match that token's length.
	/// </summary>
	const int RootTokenLength = 7;

	public static string GetDataRoot() => _profileRoot;

	public static bool HasDataRoot() => _profileRoot != null;

	/// <summary>
	/// Can be set only once per process. Setting it again with the same folder (case-insensitive,
	/// trailing separators ignored) does nothing, and a different folder throws. ResetDataRoot
	/// clears it.
	/// </summary>
	public static void SetDataRoot(string profileFolder)
	{
		if (string.IsNullOrEmpty(profileFolder))
			throw new ArgumentException(StringDecoder.GetString(1410056538), StringDecoder.GetString(1410056569));

		var fullPath = NormalizeFullPath(Path.GetFullPath(profileFolder));
		if (_profileRoot != null)
		{
			if (!string.Equals(_profileRoot, fullPath, StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException(StringDecoder.GetString(1410056582) + _profileRoot + StringDecoder.GetString(1410061592));
			return;
		}

		// The folder is created before it is recorded, so a failed create leaves no root set.
		Directory.CreateDirectory(fullPath);
		_profileRoot = fullPath;
	}

	internal static void ResetDataRoot()
	{
		_profileRoot = null;
	}

	public static string BuildFileName(string folder, string profileName)
	{
		string s = StringDecoder.GetString(1410056619);
		if (!string.IsNullOrWhiteSpace(profileName))
			s += string.Format(StringDecoder.GetString(1410056628), profileName);

		return Path.Combine(folder, s);
	}

	/// <summary>
	/// Returns the file name within the data root, or null when no data root has been set.
	/// </summary>
	public static string GetFileInRoot(string profileName)
	{
		if (!HasDataRoot())
			return null;

		return BuildFileName(_profileRoot, profileName);
	}

	public static string GetDefaultSubfolder()
	{
		if (!HasDataRoot())
			return null;

		return Path.Combine(_profileRoot, StringDecoder.GetString(1410056647));
	}

	/// <summary>
	/// With a data root there is one candidate inside it; without one there are three, in this
	/// order: documents, roaming app data, then common app data.
	/// </summary>
	public static string[] GetCandidateFolders()
	{
		if (HasDataRoot())
			return [GetPortableProfilePluginsRoot()];

		return new[]
		{
			Environment.SpecialFolder.MyDocuments,
			Environment.SpecialFolder.ApplicationData,
			Environment.SpecialFolder.CommonApplicationData,
		}.Select(x => Path.Combine(Environment.GetFolderPath(x), StringDecoder.GetString(1410056517))).ToArray();
	}

	private static string GetPortableProfilePluginsRoot()
	{
		return Path.Combine(_profileRoot, StringDecoder.GetString(1410056517));
	}

	/// <summary>
	/// Creates the folders within the data root.
	/// </summary>
	public static void EnsureFolders()
	{
		if (!HasDataRoot())
			return;

		foreach (var folder in new string[] { GetDefaultSubfolder(), GetBuiltinPluginsFolder(), GetPortableProfilePluginsRoot() })
		{
			Directory.CreateDirectory(folder);
		}
	}

	private static string GetBuiltinPluginsFolder()
	{
		return Path.Combine(_profileRoot, StringDecoder.GetString(1410056659));
	}

	/// <summary>
	/// Returns a semicolon-joined list. Folders that are missing or unresolved, such as a null
	/// registry lookup off Windows, are dropped.
	/// </summary>
	public static string GetProgramSearchPaths()
	{
		if (HasDataRoot())
			return GetBuiltinPluginsFolder();

		string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
		string commonProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);

		string[] defaultFolders = new[]
		{
			GetCantabileInstallationFolder(),
			Path.Combine(programFiles, StringDecoder.GetString(1410056669)),
			Path.Combine(programFiles, StringDecoder.GetString(1410056684), StringDecoder.GetString(1410056669)),
			Path.Combine(commonProgramFiles, StringDecoder.GetString(1410056700)),
			Path.Combine(commonProgramFiles, StringDecoder.GetString(1410056684), StringDecoder.GetString(1410056700))
		};

		// Return the folders
		return string.Join(StringDecoder.GetString(1410056201), defaultFolders.Where(x => !string.IsNullOrEmpty(x) && Directory.Exists(x)));
	}

	public static string GetCommonProgramFilesPath()
	{
		if (!HasDataRoot())
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), StringDecoder.GetString(1410056209));
		return GetBuiltinPluginsFolder();
	}

	public static List<string> GetSearchPathList()
	{
		return RemoveDuplicatePaths(GetProgramSearchPaths().Split(';').Concat(GetCommonProgramFilesPath().Split(';')).ToList());
	}

	/// <summary>
	/// Removes later duplicates and entries that the directory test pairs with another; the
	/// comparison ignores case. Indexes move back after each removal so no entry is skipped and i
	/// keeps pointing at the same item.
	/// </summary>
	internal static List<string> RemoveDuplicatePaths(List<string> roots)
	{
		for (int i = 0; i < roots.Count; i++)
		{
			for (int j = 0; j < roots.Count; j++)
			{
				if (i == j) continue;

				if (String.Compare(roots[i], roots[j], true) == 0 || SafeIo.IsUnderDirectory(roots[i], roots[j]))
				{
					roots.RemoveAt(j);
					j--;
					// When the removed entry was before i, i moves down one so it still refers to
					// the same path.
					if (i > j)
						i--;
				}
			}
		}

		return roots;
	}

	private static string GetCantabileInstallationFolder()
	{
		if (!OperatingSystem.IsWindows())
			return null;

		// Any registry failure counts as "not installed" instead of stopping the search-path
		// build.
		try
		{
			using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringDecoder.GetString(1410056222));
			return key?.GetValue(StringDecoder.GetString(1410056243)) as string;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Returns true when the specified absolute path points into the data root.
	/// </summary>
	public static bool IsUnderDataRoot(string fullPath)
	{
		return TryGetProfileRelativePath(fullPath) != null;
	}

	/// <summary>
	/// Converts an absolute path inside the data root into its root-relative form.
	/// </summary>
	public static string ToRootRelativePath(string fullPath)
	{
		if (string.IsNullOrEmpty(fullPath) || !HasDataRoot() || !Path.IsPathFullyQualified(fullPath))
			return fullPath;

		var relative = TryGetProfileRelativePath(fullPath);
		if (relative == null)
			return fullPath;

		return relative.Length == 0
			? StringDecoder.GetString(1410056262)
			: StringDecoder.GetString(1410056262) + Path.DirectorySeparatorChar + relative;
	}

	/// <summary>
	/// Converts the root token to the current machine's data root location.
	/// </summary>
	public static string ExpandRootToken(string profilePath)
	{
		if (string.IsNullOrEmpty(profilePath) || !HasDataRoot())
			return profilePath;

		// The token must be a whole segment: a path where the token runs straight into more
		// letters is left unchanged.
		if (!profilePath.StartsWith(StringDecoder.GetString(1410056262), StringComparison.OrdinalIgnoreCase))
			return profilePath;

		if (profilePath.Length > RootTokenLength && !IsPathSeparator(profilePath[RootTokenLength]))
			return profilePath;

		var suffix = profilePath.Substring(RootTokenLength).TrimStart('\\', '/');
		if (suffix.Length == 0)
			return _profileRoot;

		// Mixed separators in the stored suffix become the platform separator, so a token path
		// written on one system expands on another.
		return _profileRoot + Path.DirectorySeparatorChar + suffix.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
	}

	public static List<string> ToRelativePaths(IEnumerable<string> paths)
	{
		return paths?.Select(ToRootRelativePath).ToList();
	}

	public static List<string> ExpandPaths(IEnumerable<string> profilePaths)
	{
		return profilePaths?.Select(ExpandRootToken).ToList();
	}

	public static string ToRelativePathString(string pathList)
	{
		return TransformDelimitedPaths(pathList, ToRootRelativePath);
	}

	public static string ExpandPathString(string pathList)
	{
		return TransformDelimitedPaths(pathList, ExpandRootToken);
	}

	public static string NormalizePath(string path)
	{
		return ToRootRelativePath(ExpandRootToken(path));
	}

	public static string NormalizePathString(string pathList)
	{
		return TransformDelimitedPaths(pathList, NormalizePath);
	}

	/// <summary>
	/// Each entry is expanded and then made relative, so stale absolute paths and token paths both
	/// end up in token form.
	/// </summary>
	public static void NormalizePathList(IList<string> paths)
	{
		if (paths == null || !HasDataRoot())
			return;

		for (int i = 0; i < paths.Count; i++)
		{
			paths[i] = NormalizePath(paths[i]);
		}
	}

	public static void NormalizeDictionaryPaths<TKey>(IDictionary<TKey, string> paths)
	{
		if (paths == null || !HasDataRoot())
			return;

		// The keys are copied first because assigning through the indexer while enumerating Keys
		// would invalidate the enumerator.
		foreach (var key in paths.Keys.ToList())
		{
			paths[key] = NormalizePath(paths[key]);
		}
	}

	private static string TransformDelimitedPaths(string pathList, Func<string, string> transform)
	{
		if (string.IsNullOrEmpty(pathList) || !HasDataRoot())
			return pathList;

		// Lists delimit paths with semicolons, so preserve every delimiter
		// and only rewrite the individual path at each position.
		return string.Join(StringDecoder.GetString(1410056201), pathList.Split(';').Select(delegate(string p)
		{
			// A leading '*' marker is kept outside the transform so only the path after it is
			// rewritten.
			if (p.StartsWith('*'))
				return StringDecoder.GetString(1410059537) + transform(p.Substring(1));
			return transform(p);
		}));
	}

	/// <summary>
	/// Determines whether two paths refer to the same location.
	/// </summary>
	public static bool PathsEqual(string path1, string path2)
	{
		// Two empty or null paths count as equal; one empty and one not do not.
		if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
			return string.IsNullOrEmpty(path1) && string.IsNullOrEmpty(path2);

		return string.Equals(GetComparablePath(path1), GetComparablePath(path2), StringComparison.OrdinalIgnoreCase);
	}

	private static string TryGetProfileRelativePath(string fullPath)
	{
		if (string.IsNullOrEmpty(fullPath) || !HasDataRoot())
			return null;

		string normalized;
		try
		{
			normalized = Path.GetFullPath(fullPath);
		}
		catch
		{
			return null;
		}

		// A prefix match alone isn't enough. The checks below reject a sibling folder whose name
		// only starts with the root's name.
		if (!normalized.StartsWith(_profileRoot, StringComparison.OrdinalIgnoreCase))
			return null;

		int rootLength = _profileRoot.Length;
		// A root ending in a separator, such as a drive root, already includes the boundary, so
		// the separator checks are skipped.
		if (!IsPathSeparator(_profileRoot[_profileRoot.Length - 1]))
		{
			if (normalized.Length == rootLength)
				return string.Empty;

			if (!IsPathSeparator(normalized[rootLength]))
				return null;

			rootLength++;
		}

		var relative = normalized.Substring(rootLength);
		if (relative.TrimStart('\\', '/').Length == 0)
			return string.Empty;

		return relative;
	}

	private static string NormalizeFullPath(string fullPath)
	{
		var normalized = fullPath;
		var root = Path.GetPathRoot(normalized) ?? string.Empty;
		// Trailing separators are trimmed, but never into the root itself: a drive root's own
		// separator stays.
		while (normalized.Length > root.Length && IsPathSeparator(normalized[normalized.Length - 1]))
		{
			normalized = normalized.Substring(0, normalized.Length - 1);
		}

		return normalized;
	}

	private static bool IsPathSeparator(char c)
	{
		return c == '\\' || c == '/';
	}

	internal static string GetComparablePath(string path)
	{
		try
		{
			return NormalizeFullPath(Path.GetFullPath(path));
		}
		catch
		{
			// Paths that GetFullPath rejects are compared as they were given.
			return path;
		}
	}
}
