/*
 * Serializable dialog record holding a name, a background id, a skip flag and its speeches.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class DialogsData {

	public string Name;
	public int BackId;
	public bool CanSkip = false;

	public List<Speech> Speeches = new List<Speech>();
}
