using UnityEngine;
using System.Collections.Generic;

using System.Xml.Serialization;
using UnityEngine.UI;

/// <summary>
/// Translator.
/// </summary>
public class Translator : MonoBehaviour {
	public bool isUpdateable = false;

	/// <summary>
	/// The default text.
	/// </summary>
    [Multiline]
    public string DEFAULT = string.Empty;

    /// <summary>
	/// The en.
	/// </summary>
    [Multiline]
    public string EN = string.Empty;

    /// <summary>
	/// The es.
	/// </summary>
    [Multiline]
    public string ES = string.Empty;

    /// <summary>
    /// The PT.
    /// </summary>
    [Multiline]
    public string PT = string.Empty;

	/// <summary>
	/// The text field.
	/// </summary>
	private Text textField = null;
    /// <summary>
    /// The code field.
    /// </summary>
    public string codeField = string.Empty;
    //PUBLIC PROPERTIES
    private string _order = null;
    public string order{ get { return _order; } set { _order = value; } }

    //STATIC
	public static List<Translator> listUpdateables = new List<Translator>();
	public static void ChangeUpdateables()
	{
		foreach(Translator translator in listUpdateables){
			translator.UpdateText();
		}
	}

	/// <summary>
	/// Inits the text.
	/// </summary>
	private void InitText()
	{
		if (textField == null)
		{
			textField = GetComponent<Text>();
			DEFAULT = textField.text;
		}
	}

	private void UpdateText()
	{
		SetTextByLanguage();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		listUpdateables.Add(this);
        InitText();
        SetTextByLanguage();
    }
    /// <summary>
    /// Sets the text by language.
    /// </summary>
    private void SetTextByLanguage()
    {
        string newText = GetTextByLanguage();
        if (newText != string.Empty)
        {
            textField.text = newText;
        }
        else
        {
            textField.text = DEFAULT;
            Debug.Log("textField set to default: " + textField.name);
        }
    }

    /// <summary>
    /// Gets the text by language.
    /// </summary>
    /// <returns>The text by language.</returns>
    private string GetTextByLanguage()
    {
        string _retText = string.Empty;
        switch (TranslatorLanguages.GetLanguageCode())
        {
            case "EN": _retText = EN; break;
            case "ES": _retText = ES; break;
            case "PT": _retText = PT; break;
        }
        return _retText;
    }

    /// <summary>
    /// Gets the status string by language.
    /// </summary>
    /// <returns>The status string by language.</returns>
    public string GetStatusStringByLanguage(string code)
    {
        string s = string.Empty;
        switch (code)
        {
            case "EN": s = (EN != string.Empty ? "Ready" : "None"); break;
            case "ES": s = (ES != string.Empty ? "Ready" : "None"); break;
            case "PT": s = (PT != string.Empty ? "Ready" : "None"); break;
        }
        return s;
    }

    public string GetStatusStringDefault()
    {
        return (DEFAULT != string.Empty ? "Ready" : "None");
    }
}
