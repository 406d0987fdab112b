/*
 * Serializable localization shapes: an array of key/value string items, plus an info record
 * pairing a name with a Unity Font.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizationConceptData
{
    public LocalizationConceptItem[]    items { get; set; }
}

[Serializable]
public class LocalizationConceptItem
{
    public string   key { get; set; }
    public string   value { get; set; }
}

[Serializable]
public class LocalizationConceptInfo
{
    public string   name { get; set; }
    public Font     font { get; set; }
}
