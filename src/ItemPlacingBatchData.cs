 /*
  * Groups an area index with a list of item types and a list of cells; the constructor starts both
  * lists empty and the area at 0.
  */
 using System.Collections.Generic;
 using UnityEngine;
 using UnityEngine.UI;
 
 public class ItemPlacingBatchData
 {
     public int AreaIndex;
     public List<GameData.ItemType> ItemsList;
     public List<Cell> CellsList;
 
     public ItemPlacingBatchData()
     {
         CellsList = new List<Cell>();
         ItemsList = new List<GameData.ItemType>();
         AreaIndex = 0;
     }
 }
