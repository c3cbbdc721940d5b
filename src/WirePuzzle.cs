using UnityEngine;
using System;

using UnityEngine.UI;

using TMPro;

using Ionic.Zlib;
using Random = System.Random;

using SimpleJSON;
using UnityEngine.SceneManagement;
using static CartoonFX.CFXR_Effect;
using minigames;
