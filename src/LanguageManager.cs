/*
 * Loads one language's strings from an XML text asset into a dictionary keyed by each element's id
 * attribute, and exposes the component through a static Instance set in Awake. LanguageState turns
 * a short code into a language, reloads the dictionary and then raises ChangeLanguageEvent so
 * listeners can fetch their text again. The SetText overloads read from that dictionary. Awake has
 * to run before other code uses Instance or dict.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using TMPro;
using System;

public delegate void ChangeLanguage();
public delegate void DelegateGetText();

public class LanguageManager : MonoBehaviour
{
    Language language;
    public Dictionary<string, string> dict;
    private static LanguageManager instance;
    public static LanguageManager Instance
    {
        get
        {
            return instance;
        }
    }
    XmlDocument xmldoc;
    XmlNode info;
    public event ChangeLanguage ChangeLanguageEvent;
    public void Awake()
    {
        instance = this;
        // Chinese is loaded at startup, so dict is already filled before any switch.
        GetLanguageContent(Language.chinese);
    }
    public void GetLanguageContent(Language lan)
    {
        try
        {
            // The resource path uses the enum member's name, so Language.english loads
            // "Languages/english".
            TextAsset xmlContent = Resources.Load<TextAsset>("Languages/" + lan.ToString());
            // If the asset is missing, the method returns early and the previous dict stays in
            // use.
            if (xmlContent == null)
            {
                UnityEngine.Debug.Log("语言文件为空，请检查");
                return;
            }
            //加载文件
            xmldoc = new XmlDocument();
            xmldoc.LoadXml(xmlContent.text);
            //获取信息
            info = xmldoc.SelectSingleNode("strings");
            //读取文本
            dict = new Dictionary<string, string>();
            foreach (XmlNode node in info)
            {
                //判断是否是注释
                if (node.NodeType != XmlNodeType.Comment)
                {
                    string key = node.Attributes["id"].InnerText;
                    string value = node.InnerText;
                    dict.Add(key, value);
                }
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    public void LanguageState(string type)
    {
        // Any other code does nothing: no reload and no event.
        switch (type)
        {
            case "Eng":
                {
                    GetLanguageContent(Language.english);
                    try
                    {
                        // Exceptions from listeners are swallowed here, but a throwing handler
                        // stops the handlers after it in the invocation list.
                        ChangeLanguageEvent?.Invoke();
                    }
                    catch
                    {
                    }
                    break;
                }
            case "Chn":
                {
                    GetLanguageContent(Language.chinese);
                    try
                    {
                        ChangeLanguageEvent?.Invoke();
                    }
                    catch
                    {
                    }
                    break;
                }
            case "TChn":
                {
                    GetLanguageContent(Language.traditionalchinese);
                    try
                    {
                        ChangeLanguageEvent?.Invoke();
                    }
                    catch
                    {
                    }
                    break;
                }
        }
    }

    public string SetText(string target)
    {
        // A missing key gives an empty string, not the key itself.
        return dict.TryGetValue (target, out string res) ? res : string.Empty;
    }

    public void SetText(TextMeshPro text, string target)
    {
        if (dict.TryGetValue(target, out string res))
        {
            text.text = res;
        }
        else
        {
            text.text = string.Empty;
        }
    }
}
