using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


using Random = System.Random;
