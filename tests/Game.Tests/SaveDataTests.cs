/*
 * Builds a bare input field with a TMP_DigitValidator attached, types "a1-2 b3" through HostType,
 * and checks that only the digits "123" remain as the text.
 */
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveDataTests : EngineTest
    {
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
