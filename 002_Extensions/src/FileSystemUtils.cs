/*
 * File and directory helpers over System.IO. They copy one file into a directory, copy a directory
 * tree, and delete a directory after resetting file attributes. DirectoryCopy and
 * SetAttributesNormal each recurse into subdirectories depth-first.
 */
using System;
using System.IO;

public static class FileSystemUtils
{
    public static void CopyFileToDirectory(string sourceFilePath, string destDirectory)
    {
        string fileName = Path.GetFileName(sourceFilePath);
        // File.Copy without overwrite throws IOException if a file of that name already exists in
        // destDirectory.
        File.Copy(sourceFilePath, Path.Combine(destDirectory, fileName));
    }

    public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
        }

        // Subdirectories are listed before the destination is created. If the destination lies
        // inside the source, the new folder is therefore not copied into itself.
        DirectoryInfo[] dirs = dir.GetDirectories();

        // If the destination directory doesn't exist, create it.
        Directory.CreateDirectory(destDirName);

        // Get the files in the directory and copy them to the new location.
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            string temppath = Path.Combine(destDirName, file.Name);
            // Overwrite is false, so an existing destination file throws and leaves the copy half
            // done.
            file.CopyTo(temppath, false);
        }
        
        // Without copySubDirs only top-level files are copied, and subdirectories are skipped
        // entirely.
        if (copySubDirs)
        {
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, copySubDirs);
            }
        }
    }
    
    public static void DeleteDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            // Clearing read-only and other attributes first lets the recursive Directory.Delete
            // remove such files, which it otherwise refuses to delete.
            FileSystemUtils.SetAttributesNormal(new DirectoryInfo(path));
            Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// Sets every file in the tree to Normal. The attributes of the directories themselves are left
    /// unchanged.
    /// </summary>
    private static void SetAttributesNormal(DirectoryInfo dir)
    {
        foreach (var subDir in dir.GetDirectories())
        {
            FileSystemUtils.SetAttributesNormal(subDir);
        }
        foreach (var file in dir.GetFiles())
        {
            file.Attributes = FileAttributes.Normal;
        }
    }
}
