/*
 * Stores one light-cave level as an asset: the placed objects with their start and solution
 * facings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace minigames {	
  	[CreateAssetMenu(fileName="LightCaveLevel_", menuName="Minigames/LightCaveLevel", order=4)]
	public class LightCaveLevelData : ScriptableObject
    {
		public List<LightCaveObjectData> CaveObjects = new List<LightCaveObjectData>();
    }
}
