/*
 * Owns the session's single Profile and stores it in one fixed file as JSON passed through an XOR
 * routine with a constant key. Awake loads the file and replaces a missing, unreadable or invalid
 * save with a new profile. Save and Load mirror each other: serialize, transform, write; then
 * read, transform with the same key, deserialize.
 */
using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ProfileManager : MonoBehaviour
{
    public static ProfileManager Instance { get; private set; }

    public Profile Profile { get; private set; }

    public bool SaveDisabled { get; set; }

    public bool PlayerElectedToBatFirst { get; set; }

    // pivate
    private const int EncryptionKey = 130;
    
    void Awake()
    {
        // global singleton
        Instance = this;

        DontDestroyOnLoad(gameObject);

        // create profile
        Profile = Load();
        // IsValid rejects saves missing the tournament data, its results or ladder, or the
        // best-figures array.
        if (Profile == null || Profile.IsValid() == false)
        {
            Debug.Log("Creating new profile cos it was null");
            Profile = new Profile();
        }
    }
    
    public static T Deserialize<T>(byte[] serializedData)
    {
        T obj;
        string jsonData;

        using (MemoryStream ms = new MemoryStream(serializedData))
        {
            using (StreamReader sr = new StreamReader(ms))
            {
                jsonData = sr.ReadToEnd();
                
                // Save passes the text through this same call and key before writing it.
                jsonData = Crypt.SimpleXOREncryptionDecryption(jsonData, EncryptionKey);

                obj = JsonConvert.DeserializeObject<T>(jsonData);

                sr.Close();
            }
            ms.Close();
        }

        return obj;
    }

    public static byte[] GetByteArrayFromFileStream(FileStream fileStream)
    {
        // Copies in 16 KB chunks until Read returns 0. A 40 KB file takes reads of 16, 16 and 8
        // KB.
        byte[] buffer = new byte[16 * 1024];

        using (MemoryStream ms = new MemoryStream())
        {
            int read;
            while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, read);
            }
            return ms.ToArray();
        }
    }

    public void Save(Profile profile)
	{
        int saveID = 0;

        // Only slot 0 is used, giving Profile0.save under persistentDataPath. File.Create
        // overwrites any earlier save.
        string filePath = Application.persistentDataPath + "/Profile" + saveID + ".save";
        FileStream file = File.Create(filePath);

        string jsonData = JsonConvert.SerializeObject(profile);

        jsonData = Crypt.SimpleXOREncryptionDecryption(jsonData, EncryptionKey);

        using (StreamWriter sw = new StreamWriter(file))
        {
            sw.Write(jsonData);
            sw.Close();
        }

        file.Close();
    }

    public static Profile Load()
    {
        Profile result = null;

        int saveID = 0;

        string filePath = Application.persistentDataPath + "/Profile" + saveID + ".save";
        if (File.Exists(filePath) == true)
        {            
            FileStream fileStream = File.Open(filePath, FileMode.Open);
            
            try
            {
                // get profile from save file
                result = Deserialize<Profile>(GetByteArrayFromFileStream(fileStream));

                // named different things all over the place, so bear with me...
                MatchData matchData = result.GetCurrentMatchData();
                if (matchData != null)
                {
                    // ensure end of innings that operated on the wrong team get fixed
                    // this is a patch to amend an error made in the released version
                    if (matchData.TeamBattingFirst == matchData.Teams[matchData.BattingTeamIndex])
                    {
                        // should be the same...
                        if (matchData.EndOfInnings == true)
                        {
                            matchData.SwapTeams();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, from reading the file to this adjustment, yields null, and Awake
                // then creates a fresh profile. The stream is closed in either case.
                Debug.Log(exception.ToString());
                result = null;
            }

            fileStream.Close();
        }
        
        return result;
	}
}
