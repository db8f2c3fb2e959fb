/*
 * Parses a chapter's XML into its title and two lists of missions, one for normal and one for hard
 * mode. All parsing happens in the constructor, so an instance is complete once built and keeps
 * document order.
 */
using System.Collections.Generic;
using System.Xml;
using Qualenia.Xml;

/// <summary>
/// A chapter file: its title and its missions in normal and in hard mode, in order.
/// <chapter title="..."><normal><level level="levels/..." prereq="levels/..." button="..."/>...</normal><hard>...</hard></chapter>
/// </summary>
public class ChapterInfo
{
    public string title;
    public List<LevelInfo> NormalLevels = new List<LevelInfo>();
    public List<LevelInfo> HardLevels = new List<LevelInfo>();

    public ChapterInfo(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        var chapter = doc.DocumentElement;
        title = chapter.GetStringAttribute("title", string.Empty);
        // Both modes go through the same parsing, each into its own list. A chapter with no normal
        // or no hard element leaves that list empty.
        ParseLevels(chapter.GetChildElement("normal"), NormalLevels);
        ParseLevels(chapter.GetChildElement("hard"), HardLevels);
    }

    private static void ParseLevels(XmlElement list, List<LevelInfo> levels)
    {
        if (list == null)
        {
            return;
        }
        foreach (var e in list.GetElements("level"))
        {
            // Only the level attribute is read as required; prereq and button use
            // GetStringAttribute with no fallback passed.
            levels.Add(new LevelInfo
            {
                level = e.GetRequiredAttribute("level"),
                prereq = e.GetStringAttribute("prereq"),
                buttonName = e.GetStringAttribute("button")
            });
        }
    }
}
