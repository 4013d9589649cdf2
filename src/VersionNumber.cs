/*
 * Builds a Major.Minor.Build version string from the running assembly and logs it at start. It can
 * also turn the display flag on and remove the component after twenty seconds.
 */
using System;
using System.Reflection;
using UnityEngine;

public class VersionNumber : MonoBehaviour
{
	public bool ShowVersionInformation;
	public bool ShowVersionDuringTheFirst20Seconds;

	private string version;

	public string Version
	{
		get
		{
			if (version == null)
			{
				var v = Assembly.GetExecutingAssembly().GetName().Version;
				this.version = string.Concat(v.Major, ".", v.Minor, ".", v.Build);
			}
			return this.version;
		}
	}

	private void Start() 
	{
		DontDestroyOnLoad (this);
		D.Log (string.Format("Currently running version is {0}", this.Version));

		if (this.ShowVersionDuringTheFirst20Seconds) 
		{
			this.ShowVersionInformation = true;
			Destroy (this, 20);
		}
	}
}
