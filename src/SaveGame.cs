/*
 * Moves save slots between several stores. These are the SavedData assets loaded from Resources
 * ("SavedData/NewSavedData" as the working copy and "NewSavedData1" to "NewSavedData4" per slot),
 * SavedDataSerialized wrappers, four cloud string variables, and binary playerInfoN.dat files in
 * the persistent data path as a local fallback. Loading reads each slot's cloud JSON and, if it is
 * empty, imports the local file and uploads it. Saving copies the working slot into its numbered
 * asset, turns it into JSON and pushes it to the cloud. Every copy assigns the SlotFields
 * reference, so assets and wrappers end up sharing one object rather than holding separate copies.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using CloudOnce.Internal.Providers;

[System.SerializableAttribute]
public static class SaveGame
{
	public static void LoadSlotFields(SavedDataSerialized data, int slotNumber)
    {
        SavedData savedData = Resources.Load("SavedData/NewSavedData" + slotNumber) as SavedData;

        savedData.slotFields = data.slotFields;
    }

    public static void SaveSlotFields(SavedDataSerialized data)
    {
        SavedData savedData = Resources.Load("SavedData/NewSavedData") as SavedData;

        data.slotFields = savedData.slotFields;
    }

    public static void InternalSaveAppend(int slotNumber)
    {
        SavedData unloaded = Resources.Load("SavedData/NewSavedData") as SavedData;
        // The working copy is written into the slot's asset only when it belongs to this slot;
        // otherwise the numbered asset is saved as it stands.
        if(unloaded.slotFields.slot == slotNumber)
        {
            SavedData loaded = Resources.Load("SavedData/NewSavedData" + slotNumber) as SavedData;

            loaded.slotFields = unloaded.slotFields;
        }
    }

    public static void SaveSlotFieldsForSlot(SavedDataSerialized data, int slotNumber)
    {
        SavedData savedData = Resources.Load("SavedData/NewSavedData" + slotNumber) as SavedData;

        data.slotFields = savedData.slotFields;
    }

    public static void LoadSlots()
    {
        SlotLoadCloud(1);
        SlotLoadCloud(2);
        SlotLoadCloud(3);
        SlotLoadCloud(4);

        //Stats load after cloud data is set  (Sequence of Events is important)
        Stats.LoadAfterCloud();
    }

    public static void SlotLoadDesktop(int slotNumber)
    {
        if(File.Exists(Application.persistentDataPath + "/playerInfo" + slotNumber + ".dat"))
        {
            Debug.Log("==== SLOT #" + slotNumber + " LOADED ====");
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/playerInfo" + slotNumber + ".dat", FileMode.Open);

            SavedDataSerialized data = (SavedDataSerialized)bf.Deserialize(file);
            LoadSlotFields(data, slotNumber);

            file.Close();
        }
        else
        {
            // With no local file the slot asset is marked empty by setting its slot number to 0,
            // the same marker SlotLoadCloud uses.
            SavedData savedData = Resources.Load("SavedData/NewSavedData" + slotNumber) as SavedData;
            //Make empty when it will say that the slot isnt empty but its
            if(savedData.slotFields.slot != 0)
            {
                savedData.slotFields.slot = 0;
                Debug.Log("==== SLOT #" + slotNumber + " CLEANED ====");
            }
            else
            {
                Debug.Log("==== SLOT #" + slotNumber + " NOT LOADED ====");
            }
        }
    }

    public static void RandomSlotBackup(string originalFile)
    {

        string folderPath = Application.persistentDataPath + "/SaveBackup";
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        //Add a random digit to equalize multiple saves of the same file
        string randomDigitNumber = "_"+UnityEngine.Random.Range(0, 10).ToString();

        //Create Copy Of file
        string fileName = folderPath + "/" + Path.GetFileNameWithoutExtension(originalFile) + randomDigitNumber + ".tmp";
        // Example: backing up ".../playerInfo2.dat" writes ".../SaveBackup/playerInfo2_7.tmp".
        // With one random digit there are at most ten backups per file, and each new one
        // overwrites one of them at random.
        File.Copy(originalFile, fileName, true);
    }

    public static void SlotSave(int slotNumber)
    {
        Debug.Log("==== SAVE SLOT #" + slotNumber + " ====");
        SlotSaveCloud(slotNumber);
    }

    static void SlotSaveDesktop(int slotNumber)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;

        string filePath = Application.persistentDataPath + "/playerInfo" + slotNumber + ".dat";
        if(File.Exists(filePath))
        {
            //Create a backup of the current file
            RandomSlotBackup(filePath);
            file = File.Open(filePath, FileMode.Open);

            SavedDataSerialized generatedData = new SavedDataSerialized();

            // This serializes the working copy, not the numbered asset for slotNumber.
            SaveSlotFields(generatedData);

            bf.Serialize(file, generatedData);
        }
        else
        {
            // if not exsists, create it.
            file = File.Create(filePath);

            SavedDataSerialized generatedData = new SavedDataSerialized();

            SaveSlotFields(generatedData);

            bf.Serialize(file, generatedData);
        }
        file.Close();
    }

    static void SlotSaveCloud(int slotNumber)
    {
        Debug.Log(">>> SLOT " + slotNumber + " -> CLOUD SAVE <<<");

        SavedDataSerialized generatedData = new SavedDataSerialized();
        //Append if on new Data
        InternalSaveAppend(slotNumber);

        // Reads the numbered asset that InternalSaveAppend may have just refreshed, so this call
        // must come after it.
        SaveSlotFieldsForSlot(generatedData, slotNumber);

        string saveJson = JsonUtility.ToJson(generatedData);

        // Every double quote becomes ^ before upload and SlotLoadCloud reverses this, so the two
        // replacements have to stay in step.
        saveJson = saveJson.Replace("\"", "^");

        //Save to Cloud
        SetCloudString(slotNumber, saveJson);

        // Sends the cloud variable set above; CloudHelper forwards to Cloud.Storage.Save.
        CloudHelper.CloudDataSave();
    }

    public static void SlotLoadCloud(int slotNumber)
    {
        string recievedSave = GetCloudString(slotNumber);

        recievedSave = recievedSave.Replace("^", "\"");

        // An empty cloud string means there is no cloud save yet. A local file is then imported
        // and uploaded; without one, the slot is marked empty with slot number 0.
        if (recievedSave == null || recievedSave == string.Empty)
        {

            //Alternative with loading normaly -> need to upload 
            if (File.Exists(Application.persistentDataPath + "/playerInfo" + slotNumber + ".dat"))
            {
                OldSaveIntegration(slotNumber);
            }
            else
            {
                Debug.Log(">>> SLOT " + slotNumber + " is empty! <<<");
                //Clean up slot --> store into scriptable object
                SavedData savedData = Resources.Load("SavedData/NewSavedData" + slotNumber) as SavedData;
                savedData.slotFields.slot = 0;
            }
        }
        else
        {
            Debug.Log(">>>> SLOT: " + slotNumber + " LOADED FROM CLOUD! <<<<");

            SavedDataSerialized data = JsonUtility.FromJson<SavedDataSerialized>(recievedSave);

            //Store the data onto scriptable object of relevant slot
            LoadSlotFields(data, slotNumber);
        }
    }

    static void OldSaveIntegration(int slotNumber)
    {
        Debug.Log("==== SLOT: " + slotNumber + " LOADED OLD WAY! ====");
        //If no cloud save present -> load the old way (desktop time)
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/playerInfo" + slotNumber + ".dat", FileMode.Open);

        // Fills the numbered asset from the binary file; the SlotSaveCloud call below then sends
        // that asset to the cloud.
        SavedDataSerialized data = (SavedDataSerialized)bf.Deserialize(file);
        LoadSlotFields(data, slotNumber);

        file.Close();

        //Upload the loaded data to the cloud
        SlotSaveCloud(slotNumber);

        CloudHelper.CloudDataSave();
        Debug.Log("==== SLOT: " + slotNumber + " UPLOADED TO CLOUD ====");
    }

    //---- CLOUD METHODS ----
    //Retrieves the json string of the save slot from cloud
    static string GetCloudString(int slot)
    {
        // Slots 1 to 3 map to their own variable, and any other number, including 0 or 5, reads
        // SaveJson4. SetCloudString uses the same mapping, so a save and a load for the same
        // number always use the same variable.
        switch (slot)
        {
            case 1:
                return CloudOnce.CloudVariables.SaveJson1;
            case 2:
                return CloudOnce.CloudVariables.SaveJson2;
            case 3:
                return CloudOnce.CloudVariables.SaveJson3;
            default:
                return CloudOnce.CloudVariables.SaveJson4;
        }
        
    }

    //Places a json with the save data into the cloud slot
    static void SetCloudString(int slotNumber, string saveJson)
    {
        if (slotNumber == 1)
        {
            CloudOnce.CloudVariables.SaveJson1 = saveJson;
        }
        else if (slotNumber == 2)
        {
            CloudOnce.CloudVariables.SaveJson2 = saveJson;
        }
        else if (slotNumber == 3)
        {
            CloudOnce.CloudVariables.SaveJson3 = saveJson;
        }
        else
        {
            CloudOnce.CloudVariables.SaveJson4 = saveJson;
        }
    }
}
