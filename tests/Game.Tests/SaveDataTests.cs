using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveDataTests : EngineTest
    {
        [Serializable] public class Counts : SerializableDictionary<string, int> { }
        [Serializable] public class Holder { public Counts Items = new Counts(); }

        [Fact]
        public void SerializableDictionaryRoundTripsThroughJsonUtilityAsKeyAndValueLists()
        {
            var h = new Holder();
            h.Items["gold"] = 5;
            h.Items["wood"] = 7;
            string json = JsonUtility.ToJson(h);
            Assert.Contains("\"_keys\":[\"gold\",\"wood\"]", json);
            Assert.Contains("\"_values\":[5,7]", json);
            var back = JsonUtility.FromJson<Holder>(json);
            Assert.Equal(new Dictionary<string, int> { ["gold"] = 5, ["wood"] = 7 }, back.Items);
        }

        [Fact]
        public void DigitValidatorKeepsOnlyDigitsTyped()
        {
            var go = new GameObject("Input", typeof(RectTransform));
            var field = go.AddComponent<TMP_InputField>();
            field.inputValidator = ScriptableObject.CreateInstance<TMP_DigitValidator>();
            field.HostType("a1-2 b3");
            Assert.Equal("123", field.text);
        }
    }
}
