// Example: logs in to a cabinet server, lists a folder, uploads a file, downloads it back and logs out.
// Cabinet.exe <base URI> <tenantID> <loginName> <password> <file to upload> [folder, default /]
using System;
using System.IO;
using DataCabinetOnlineSDK;

class Program
{
    static DcoResponse.ResCode Show(string step, DcoResponse.ResCode code)
    {
        Console.WriteLine("{0,-9}: {1} ({2})", step, code, DcoResponse.ToMessage(code));
        return code;
    }

    static int Main(string[] args)
    {
        if (args.Length < 5)
        {
            Console.WriteLine("usage: Cabinet.exe <base URI> <tenantID> <loginName> <password> <file> [folder]");
            return 1;
        }
        string folder = args.Length > 5 ? args[5] : "/";
        var access = new DcoAccess(args[1], args[2], args[3]);
        access.setUri(args[0]);
        if (Show("Login", access.Login()) != DcoResponse.ResCode.SUCCESS)
            return 2;
        if (Show("List", access.GetFolderInfo(folder)) == DcoResponse.ResCode.SUCCESS)
            foreach (DcoAccess.Folder item in access.FolderList)
                Console.WriteLine("  {0}{1} {2} bytes, updated {3}", item.name, item.isFolder ? "/" : "", item.size, item.updateDateTime);
        Show("Upload", access.Upload(folder, args[4], "true"));
        string back = Path.Combine(Path.GetTempPath(), "downloaded-" + Path.GetFileName(args[4]));
        string remote = folder.TrimEnd('/') + "/" + Path.GetFileName(args[4]);
        if (Show("Download", access.FileDownload(remote, back)) == DcoResponse.ResCode.SUCCESS)
            Console.WriteLine("  saved as {0} ({1} bytes)", back, new FileInfo(back).Length);
        Show("Logout", access.Logout());
        return 0;
    }
}
