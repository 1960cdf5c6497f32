/*
 * Tests the static helpers for command-line arguments, file copying and deletion, object paths,
 * vector and angle math, quaternion checks and IP address parsing. Each helper is run on fixed
 * inputs with the expected result worked out in the assertion.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class UtilitiesTests : SceneTest
{
    [Fact]
    public void CommandLineArgUtils_ReadsTheValueAfterTheDashedName_IgnoringCase()
    {
        string[] args = Environment.GetCommandLineArgs();
        // Uses the first dashed argument of the running test process that has a value after it;
        // asking for the name in upper case checks that matching ignores case.
        int i = Array.FindIndex(args, a => a.StartsWith("-") && a.Length > 1);
        Assert.True(i >= 0 && i + 1 < args.Length, "the test host passes dashed arguments");
        Assert.Equal(args[i + 1], CommandLineArgUtils.GetArgument(args[i].Substring(1).ToUpperInvariant()));
        Assert.Equal("fallback", CommandLineArgUtils.GetArgument("no-such-argument", "fallback"));
    }

    [Fact]
    public void FileSystemUtils_CopiesFilesAndTrees_AndDeletesReadOnlyTrees()
    {
        string root = Path.Combine(Path.GetTempPath(), "fsutils-" + Guid.NewGuid().ToString("N"));
        string src = Path.Combine(root, "src"), dest = Path.Combine(root, "dest");
        Directory.CreateDirectory(Path.Combine(src, "sub"));
        File.WriteAllText(Path.Combine(src, "a.txt"), "a");
        File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");

        // Without recursion only top-level files are copied, so sub is absent; copying again onto
        // the existing files throws IOException.
        FileSystemUtils.DirectoryCopy(src, dest, false);
        Assert.True(File.Exists(Path.Combine(dest, "a.txt")));
        Assert.False(Directory.Exists(Path.Combine(dest, "sub")));
        Assert.Throws<IOException>(() => FileSystemUtils.DirectoryCopy(src, dest, true));

        string deep = Path.Combine(root, "deep");
        FileSystemUtils.DirectoryCopy(src, deep, true);
        Assert.Equal("b", File.ReadAllText(Path.Combine(deep, "sub", "b.txt")));
        // A missing source folder throws DirectoryNotFoundException.
        Assert.Throws<DirectoryNotFoundException>(() => FileSystemUtils.DirectoryCopy(Path.Combine(root, "missing"), dest, true));

        string target = Path.Combine(root, "target");
        Directory.CreateDirectory(target);
        // The file keeps its name in the target folder.
        FileSystemUtils.CopyFileToDirectory(Path.Combine(src, "a.txt"), target);
        Assert.Equal("a", File.ReadAllText(Path.Combine(target, "a.txt")));

        // A read-only file inside does not stop the tree delete, and deleting the missing root a
        // second time does not throw.
        File.SetAttributes(Path.Combine(deep, "sub", "b.txt"), FileAttributes.ReadOnly);
        FileSystemUtils.DeleteDirectory(root);
        Assert.False(Directory.Exists(root));
        FileSystemUtils.DeleteDirectory(root);
    }

    [Fact]
    public void GameObjectUtils_FullNameAndPath_RunsFromTheRoot()
    {
        var world = new GameObject("World");
        var enemy = new GameObject("Enemy");
        enemy.transform.SetParent(world.transform);
        // The path starts with root., and every name from the top parent down is followed by a
        // dot.
        Assert.Equal("root.World.Enemy.", GameObjectUtils.FullNameAndPath(enemy));
    }

    [Fact]
    public void MathUtil_Distances_ClipVelocity_ClampAngle_IsValid()
    {
        // Only X and Z count: dx 3 and dz 4 give 9 + 16 = 25, whose square root is 5; the Y values
        // play no part.
        Assert.Equal(25f, MathUtil.Vector3XZDistSqr(new Vector3(1, 100, 1), new Vector3(4, -7, 5)));
        Assert.Equal(5f, MathUtil.Vector3XZDist(new Vector3(1, 100, 1), new Vector3(4, -7, 5)));

        // The normal part of a velocity into the surface is removed. With overbounce 1.5 it is
        // scaled first: -2 × 1.5 = -3, leaving y = -2 + 3 = 1.
        Assert.Equal(new Vector3(1, 0, 0), MathUtil.ClipVelocity(new Vector3(1, -2, 0), Vector3.up));
        Assert.Equal(new Vector3(1, 1, 0), MathUtil.ClipVelocity(new Vector3(1, -2, 0), Vector3.up, 1.5f));
        // For a velocity moving away, the normal part is divided by the overbounce instead: 3 /
        // 1.5 = 2, so y = 3 - 2 = 1.
        Assert.Equal(new Vector3(1, 1, 0), MathUtil.ClipVelocity(new Vector3(1, 3, 0), Vector3.up, 1.5f));

        // The range 350 to 10 wraps to 350..370: 5 becomes 365, 20 clamps to 370 and 300 clamps to
        // 350. A range that does not wrap leaves 45 as it is.
        Assert.Equal(365f, MathUtil.ClampAngleDeg(5f, 350f, 10f));
        Assert.Equal(370f, MathUtil.ClampAngleDeg(20f, 350f, 10f));
        Assert.Equal(350f, MathUtil.ClampAngleDeg(300f, 350f, 10f));
        Assert.Equal(45f, MathUtil.ClampAngleDeg(45f, 0f, 90f));

        Assert.True(Quaternion.identity.IsValid());
        // An all-zero quaternion and one with a NaN part are both invalid.
        Assert.False(new Quaternion(0, 0, 0, 0).IsValid());
        Assert.False(new Quaternion(float.NaN, 0, 0, 1).IsValid());
    }

    [Fact]
    public void NetworkAddressUtils_ParsesAddressesWithAndWithoutPort()
    {
        Assert.True(NetworkAddressUtils.ParseIPAddress("127.0.0.1:7777", out string ip, out ushort port));
        Assert.Equal(("127.0.0.1", (ushort)7777), (ip, port));
        Assert.True(NetworkAddressUtils.ParseIPAddress("127.0.0.1", out ip, out port));
        Assert.Equal(0, port);
        // 99999 does not fit a ushort port, so parsing fails. An empty string fails and gives an
        // empty address, and a host that is not an IP fails too.
        Assert.False(NetworkAddressUtils.ParseIPAddress("127.0.0.1:99999", out _, out _));
        Assert.False(NetworkAddressUtils.ParseIPAddress("", out ip, out _));
        Assert.Equal("", ip);
        Assert.False(NetworkAddressUtils.ParseIPAddress("not-an-ip:80", out _, out _));

        // The URI uses the tcp4 scheme with the given host and port.
        Uri uri = NetworkAddressUtils.URIFromIPAddress("127.0.0.1", 7777);
        Assert.Equal("tcp4", uri.Scheme);
        Assert.Equal(7777, uri.Port);
        Assert.Equal("127.0.0.1", uri.Host);
    }
}
