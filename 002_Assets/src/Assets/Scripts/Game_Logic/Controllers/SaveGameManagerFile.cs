using System.IO;
using UnityEngine;

// A saved game's move file in the data folder.
public class SaveGameManagerFile
{
    readonly string mName;

    public SaveGameManagerFile(string name)
    {
        mName = name;
    }

    public string Filename
    {
        get { return Path.Combine(Application.persistentDataPath, mName); }
    }

    public bool Exists
    {
        get { return File.Exists(Filename); }
    }
}
