/*
 * Declares an empty class that holds no constants or methods.
 */
using UnityEngine;

public class AnalyticsConsts {
}
