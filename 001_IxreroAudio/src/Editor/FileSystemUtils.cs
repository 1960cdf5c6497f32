/*
 * Creates a missing folder given relative to the project root.
 */
using System;
using System.IO;
using UnityEngine;

namespace Ixrero.Audio.Editor
{
	public static class FileSystemUtils
	{
		public static void EnsureAssetPathExists(string path)
		{
			var dataPath = Application.dataPath;

			if( dataPath.EndsWith("Assets") )
			{
				// For example, "/Game/Assets" becomes "/Game/", so "Assets/Sfx" resolves to
				// "/Game/Assets/Sfx".
				dataPath = dataPath.Substring(0, dataPath.Length - "Assets".Length);
			}

			var fullPath = Path.Combine(dataPath, path);

			if( !Directory.Exists(fullPath) )
			{
				Directory.CreateDirectory(fullPath);
			}
		}
	}
}
