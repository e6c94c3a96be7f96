/*
 * Saves objects through a lazily created shared instance: Newtonsoft turns the object into a JSON
 * string, and BinaryFormatter writes that string to a file created or overwritten at fileName.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

public class FileCreator {

    static FileCreator instance;

    public FileCreator() { }

    public static FileCreator Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new FileCreator();
            }
            return instance;
        }
    }

    public void Create(string fileName, object objectToSerialize)
    {
        string Json = JsonConvert.SerializeObject(objectToSerialize);

        BinaryFormatter binFormatter = new BinaryFormatter();
        FileStream myFile = File.Create(fileName);

        // The file holds a binary-encoded string, not raw JSON, so a reader must
        // binary-deserialize it first and then parse the JSON.
        binFormatter.Serialize(myFile, Json);
        myFile.Close();
    }
}
