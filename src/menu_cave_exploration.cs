using System;
using UnityEngine;
using UnityEngine.UI;

using Random = System.Random;

using Firebase;

using UnityEngine.Rendering;
using SimpleJSON;
