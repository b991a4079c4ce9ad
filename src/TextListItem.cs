/*
 * Data holder for one dialogue line: text, speaker, sprite keys and audio clip names; TextPlayer
 * treats a null field as absent.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;

public class TextListItem
{
    public string content;
    public string sayName;
    public string body;
    public string face;
    public string cg;
    public string voice;
    public string se;
    public string bgm;
    public string debuff;
}
