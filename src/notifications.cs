using UnityEngine;

using Unity.Notifications.Android;
