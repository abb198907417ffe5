/*
 * Serializable wrapper for a list of other-app entries, plus appsLocal, a fixed set of three
 * entries built in code with their store links and icon names.
 */
using System;
using UnityEngine;

[Serializable]
public class RecordApps 
{
    public RecordAppsData[] apps;

	public RecordApps(){}

	/// <summary>
	/// Static, so it is built once for the class and is independent of any instance's apps array.
	/// </summary>
	public static RecordAppsData[] appsLocal = new RecordAppsData[]{ 
		new RecordAppsData(){ app_id="mobi.fenvanex.cuisine", app_name="Dorritor. Кулинария", about="Прими участие в кулинарных приключениях Лосяша!",
			appstore="http://itunes.apple.com/app/id917212879", googleplay="https://play.google.com/store/apps/details?id=mobi.fenvanex.cuisine", icon_url="icon-cuisine"},

		new RecordAppsData(){ app_id="mobi.fenvanex.dreams", app_name="Dorritor. Снотворец", about="Загляни в мир снов и фантазий своих любимых персонажей!",
			appstore="http://itunes.apple.com/app/id983063105", googleplay="https://play.google.com/store/apps/details?id=mobi.fenvanex.dreams", icon_url="icon-dreams"},

		new RecordAppsData(){ app_id="mobi.fenvanex.wishes", app_name="Dorritor. Желания", about="Увлекательная игра про Нюшу и её волшебную палочку!",
			appstore="http://itunes.apple.com/app/id994873737", googleplay="https://play.google.com/store/apps/details?id=mobi.fenvanex.wishes", icon_url="icon-wishes"}
	};
}
