using UnityEngine;
using LineX.EventController;
using TMPro;

public class RemoveAdsWindowUIController : BaseUIController
{
}
