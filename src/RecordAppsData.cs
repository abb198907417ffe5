/*
 * Serializable description of one app: its id, name, icon, short text and two store links.
 */
using System;
using UnityEngine;

[Serializable]
public class RecordAppsData 
{
    public string app_id;
    public string app_name;
    public string icon_url;
    public string about;
    public string appstore;
    public string googleplay;

	public RecordAppsData()
    {}
}
