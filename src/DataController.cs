/*
 * Stores part-timer, room and plant state in the "play" category of CloudPlayerPrefs as flat
 * string entries. Each part timer is written under its own key plus a field suffix such as _floor
 * or _level. The set of part-timer keys is kept as one comma-separated string, so the saved part
 * timers can be listed again on load. Rooms and plants are keyed by floor number, and their Load
 * methods upgrade an existing object rather than building a new one. Writes only change the
 * in-memory store; they reach storage on the next CloudPlayerPrefs.Save.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public class DataController : GenericSingleton<DataController>
{
    /// <summary>
    /// Entry holding the comma-separated list of every saved part-timer key; LoadPartTimerData
    /// needs these keys to find each timer's fields.
    /// </summary>
    private const string partTimerDataKeysKey = "partTimerDataKeys";

    /// <summary>
    /// Adds the key only if it is not already listed, so calling this again for the same key does
    /// nothing. A key containing a comma would be read back as two entries.
    /// </summary>
    public void SavePartTimerDataKey(string key)
    {
        if(CloudPlayerPrefs.HasKey("play", partTimerDataKeysKey))
        {
            string keysString = CloudPlayerPrefs.GetString("play", partTimerDataKeysKey, string.Empty);
            string[] keys = keysString.Split(new char[] { ',' });
            bool isNotContains = true;
            foreach (string saveKey in keys)
            {
                if(saveKey.Equals(key))
                {
                    isNotContains = false;
                    break;
                }
            }
            if(isNotContains)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(keysString);
                // Avoids a leading comma when the stored list is an empty string; an empty list
                // plus key a gives a, and a,b plus c gives a,b,c.
                if (keysString.Length > 0)
                    stringBuilder.Append(",");
                stringBuilder.Append(key);
                CloudPlayerPrefs.SetString("play", partTimerDataKeysKey, stringBuilder.ToString());
            }
        }
        else
        {
            CloudPlayerPrefs.SetString("play", partTimerDataKeysKey, key);
        }
    }

    /// <summary>
    /// Rebuilds the list without every copy of the key; for example, removing b from a,b,c stores
    /// a,c.
    /// </summary>
    public void RemovePartTimerDataKey(string key)
    {
        if (CloudPlayerPrefs.HasKey("play", partTimerDataKeysKey))
        {
            List<string> resultKeys = new List<string>();
            string keysString = CloudPlayerPrefs.GetString("play", partTimerDataKeysKey, string.Empty);
            string[] keys = keysString.Split(new char[] { ',' });
            bool isRemoved = false;
            foreach (string saveKey in keys)
            {
                if (!saveKey.Equals(key))
                {
                    resultKeys.Add(saveKey);
                }
                else
                {
                    isRemoved = true;
                }
            }
            // Nothing is written back when the key was not listed.
            if (isRemoved)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(string.Empty);
                for (int i = 0; i < resultKeys.Count; i++)
                {
                    if (i > 0)
                    {
                        stringBuilder.Append(",");
                    }
                    stringBuilder.Append(resultKeys[i]);
                }
                CloudPlayerPrefs.SetString("play", partTimerDataKeysKey, stringBuilder.ToString());
            }
        }
    }

    public string[] GetPartTimerDataKeys()
    {
        string[] partTimerDataKeys = null;
        if (CloudPlayerPrefs.HasKey("play", partTimerDataKeysKey))
        {
            // Returns null when the list entry is missing, but an empty array when the entry is an
            // empty string, since empty entries are dropped; callers must handle both.
            partTimerDataKeys = CloudPlayerPrefs.GetString("play", partTimerDataKeysKey, string.Empty).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
        return partTimerDataKeys;
    }

    public void RemovePartTimerData(PartTimerData partTimerData)
    {
        RemovePartTimerDataKey(partTimerData.key);
        // The key is taken off the list first, even when no field entries exist. The six fields
        // are deleted only when the _key entry is present.
        if (CloudPlayerPrefs.HasKey("play", partTimerData.key + "_key"))
        {
            CloudPlayerPrefs.DeleteKey("play", partTimerData.key + "_key");
            CloudPlayerPrefs.DeleteKey("play", partTimerData.key + "_floor");
            CloudPlayerPrefs.DeleteKey("play", partTimerData.key + "_slot");
            CloudPlayerPrefs.DeleteKey("play", partTimerData.key + "_number");
            CloudPlayerPrefs.DeleteKey("play", partTimerData.key + "_level");
            CloudPlayerPrefs.DeleteKey("play", partTimerData.key + "_experience");
        }
    }

    /// <summary>
    /// Registers the key in the list before writing the fields, so the list names every timer saved
    /// here. All values are stored as strings, which LoadPartTimerData parses back.
    /// </summary>
    public void SavePartTimerData(PartTimerData partTimerData)
    {
        if (partTimerData.isEmpty)
        {
            return;
        }

        SavePartTimerDataKey(partTimerData.key);

        CloudPlayerPrefs.SetString("play", partTimerData.key + "_key", partTimerData.key);
        CloudPlayerPrefs.SetString("play", partTimerData.key + "_floor", partTimerData.floor.ToString());
        CloudPlayerPrefs.SetString("play", partTimerData.key + "_slot", partTimerData.slot.ToString());
        CloudPlayerPrefs.SetString("play", partTimerData.key + "_number", partTimerData.concept.number_.ToString());
        CloudPlayerPrefs.SetString("play", partTimerData.key + "_level", partTimerData.level.ToString());
        CloudPlayerPrefs.SetString("play", partTimerData.key + "_experience", partTimerData.experience.ToString());
    }

    /// <summary>
    /// The _key entry marks a saved timer, and its absence returns null. Any other missing field
    /// falls back to "0", while a stored value that is not numeric makes Parse throw.
    /// </summary>
    public PartTimerData LoadPartTimerData(string key)
    {
        if (CloudPlayerPrefs.HasKey("play", key + "_key"))
        {
            string _key = CloudPlayerPrefs.GetString("play", key + "_key", string.Empty);
            int _floor = int.Parse(CloudPlayerPrefs.GetString("play", key + "_floor", "0"));
            int _slot = int.Parse(CloudPlayerPrefs.GetString("play", key + "_slot", "0"));
            int _number = int.Parse(CloudPlayerPrefs.GetString("play", key + "_number", "0"));
            int _level = int.Parse(CloudPlayerPrefs.GetString("play", key + "_level", "0"));
            long _experience = long.Parse(CloudPlayerPrefs.GetString("play", key + "_experience", "0"));

            // Level and experience are applied before the slot placement, in that order, on a
            // timer built from its concept number and key.
            PartTimerData partTimerData = new PartTimerData(_number, _key);
            partTimerData.SetLevel(_level, _experience);
            partTimerData.PlaceInSlots(_floor, _slot, false);
            return partTimerData;
        }
        return null;
    }

    public void SaveRoomData(RoomData roomData)
    {
        // Floor 3, for example, gives userData_roomData_3_level, _partTimerSlotCount and
        // _currentOrderCount.
        string key = "userData_roomData_" + roomData.floor;
        CloudPlayerPrefs.SetString("play", key + "_level", roomData.level.ToString());
        CloudPlayerPrefs.SetString("play", key + "_partTimerSlotCount", roomData.partTimerSlotCount.ToString());
        CloudPlayerPrefs.SetString("play", key + "_currentOrderCount", roomData.currentOrderCount.ToString());
    }

    public void LoadRoomData(RoomData roomData)
    {
        string key = "userData_roomData_" + roomData.floor;
        if (CloudPlayerPrefs.HasKey("play", key + "_level"))
        {
            int _level = int.Parse(CloudPlayerPrefs.GetString("play", key + "_level", "0"));
            // Slot and order counts are assigned directly before Upgrade runs with the saved
            // level; nothing changes when no level entry was saved.
            roomData.partTimerSlotCount = int.Parse(CloudPlayerPrefs.GetString("play", key + "_partTimerSlotCount", "0"));
            roomData.currentOrderCount = int.Parse(CloudPlayerPrefs.GetString("play", key + "_currentOrderCount", "0"));
            roomData.Upgrade(_level);
        }
    }

    public void SavePlantData(PlantData plantData)
    {
        string key = "userData_plantData_" + plantData.floor;
        CloudPlayerPrefs.SetString("play", key + "_level", plantData.level.ToString());
    }

    public void LoadPlantData(PlantData plantData)
    {
        // Same scheme as rooms, with only a level per floor.
        string key = "userData_plantData_" + plantData.floor;
        if (CloudPlayerPrefs.HasKey("play", key + "_level"))
        {
            int _level = int.Parse(CloudPlayerPrefs.GetString("play", key + "_level", "0"));
            plantData.Upgrade(_level);
        }
    }
}
