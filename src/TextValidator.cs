/*
 * Filters characters typed into the sibling TMP_InputField by validationType. ExcludePath rejects
 * any character in Constants.PATH_CHARS, OnlyNumbers accepts only characters in
 * Constants.NUMBER_CHARS, and None lets every character through.
 */
using TMPro;
using UnityEngine;

public class TextValidator : MonoBehaviour
{
    public enum ValidationType
    {
        None,
        ExcludePath,
        OnlyNumbers
    }

    private TMP_InputField inputField;
    public ValidationType validationType;

    private void Awake()
    {
        inputField = GetComponent<TMP_InputField>();
        inputField.onValidateInput = (string text, int charIndex, char addedChar) => ValidateChar(addedChar);
    }

    private char ValidateChar(char addedChar)
    {
        if (validationType == ValidationType.ExcludePath)
        {
            int index = Constants.PATH_CHARS.IndexOf(addedChar);
            // Returning '\0' makes the input field drop the typed character.
            return index != -1 ? '\0' : addedChar;
        }
        else if (validationType == ValidationType.OnlyNumbers)
        {
            int index = Constants.NUMBER_CHARS.IndexOf(addedChar);
            return index != -1 ? addedChar : '\0';
        }
        return addedChar;
    }
}
