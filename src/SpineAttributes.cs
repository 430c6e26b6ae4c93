/*
 * Attributes for marking fields: SpineSkin and SpineAnimation carry a startsWith prefix and a
 * dataField name, both empty by default, while SpineAtlasRegion carries no data.
 */
using System;
using UnityEngine;

public class SpineSkin : PropertyAttribute
{
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineSkin(string startsWith = "", string dataField = "")
	{
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}

public class SpineAnimation : PropertyAttribute
{
	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineAnimation(string startsWith = "", string dataField = "")
	{
		this.startsWith = startsWith;
		this.dataField = dataField;
	}
}

public class SpineAtlasRegion : PropertyAttribute
{
	public SpineAtlasRegion()
	{
	}
}
