using System;
using UnityEngine;

//SavedDataSerialized
//  - Pointer to SavedData
//  - Stores the instances (SavedData is equal to this file)

[System.SerializableAttribute]
public class SavedDataSerialized
{
    /// <summary>
    /// BinaryFormatter and JsonUtility write only this wrapper, not the ScriptableObject itself.
    /// </summary>
    [SerializeField]
    public SlotFields slotFields;
}
