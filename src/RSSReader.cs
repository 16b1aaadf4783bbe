/*
 * Loads and parses an RSS feed in the constructor and leaves the result in the public rowNews
 * field. The constructor finds the rss element and its channel, copies the channel's title, link
 * and description, then builds one items object per item element. Helper methods cut HTML-bearing
 * text down to its first paragraph or first image source. Any exception replaces rowNews with a
 * channel titled "Exception" whose item list is null, and the reader is closed in every case.
 */
using UnityEngine;

using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class rssreader
{
    private XmlTextReader rssReader;
    private XmlDocument rssDoc;

    private XmlNode nodeRss;
    private XmlNode nodeChannel;
    private XmlNode nodeItem;

    public channel rowNews;

    public rssreader(string feedURL)
    {
        try
        {
            rowNews = new channel();
            rowNews.item = new List<items>();
            rssReader = new XmlTextReader(feedURL);
            // With XmlResolver set to null, the reader does not resolve external resources that
            // the feed references.
            rssReader.XmlResolver = null;
            rssDoc = new XmlDocument();
            rssDoc.Load(rssReader);

            for (int i = 0; i < rssDoc.ChildNodes.Count; i++)
            {
                if (rssDoc.ChildNodes[i].Name == "rss")
                {
                    nodeRss = rssDoc.ChildNodes[i];
                }
            }

            // If no rss element was found, nodeRss stays null and the resulting exception lands in
            // the general catch below.
            for (int i = 0; i < nodeRss.ChildNodes.Count; i++)
            {
                if (nodeRss.ChildNodes[i].Name == "channel")
                {
                    nodeChannel = nodeRss.ChildNodes[i];
                }
            }

            // The channel must have title, link and description children; a missing one throws and
            // yields the Exception channel.
            rowNews.title = nodeChannel["title"].InnerText;
            rowNews.link = nodeChannel["link"].InnerText;
            rowNews.description = nodeChannel["description"].InnerText;

            for (int i = 0; i < nodeChannel.ChildNodes.Count; i++)
            {
                if (nodeChannel.ChildNodes[i].Name == "item")
                {
                    nodeItem = nodeChannel.ChildNodes[i];
                    items a = new items();

                    a.title = GetInnerText(nodeItem["title"]);
                    a.link = GetInnerText(nodeItem["link"]);
                    a.description = GetInnerText(nodeItem["description"]);
                    a.pubDate = GetInnerText(nodeItem["pubDate"]);
                    a.guid = GetInnerText(nodeItem["guid"]);
                    a.content = GetInnerTextFindImage(nodeItem["content:encoded"]);

                    XmlNode mediaCont = nodeItem["media:content"];
                    // The loop overrides the indexer result with the last media:content child, so
                    // when there are several the final one wins.
                    foreach (XmlNode x in nodeChannel.ChildNodes[i].ChildNodes)
                    {
                        if (x.Name == "media:content")
                        {
                            mediaCont = x;
                        }
                    }

                    // Without media:content, the image source taken from the encoded content
                    // stands in as mediaContent; mediaImage starts null in both branches.
                    if (mediaCont != null)
                    {
                        a.mediaContent = GetInnerText(mediaCont.Attributes["url"]);
                        a.mediaImage = null;
                    }
                    else
                    {
                        a.mediaContent = a.content;
                        a.mediaImage = null;
                    }

                    rowNews.item.Add(a);
                }
            }
        }
        catch (XmlException)
        {
            rowNews = new channel();
            rowNews.title = "Exception";
        }
        catch (Exception)
        {
            rowNews = new channel();
            rowNews.title = "Exception";
        }
        finally
        {
            if (rssReader != null)
                rssReader.Close();
        }
    }

    string GetInnerText(XmlNode node)
    {
        string a = string.Empty;
        if (node != null)
        {
            a = node.InnerText;
            // Only text whose first character is '<' is treated as markup; plain text is returned
            // whole, and markup with no paragraph yields an empty string.
            if (node.InnerText.StartsWith("<"))
            {
                a = GetFirstParagraph(node.InnerText);
            }
        }
        return a;
    }
    
    string GetInnerTextFindImage(XmlNode node)
    {
        string a = string.Empty;
        if (node != null)
        {
            a = node.InnerText;
            if (node.InnerText.StartsWith("<"))
            {
                a = GetFirstImage(node.InnerText).Replace("\"", string.Empty).Replace("\\", string.Empty);
            }
        }
        return a;
    }


    string GetFirstParagraph(string file)
    {
        // The lazy match takes the first paragraph and trims the whitespace around it: "<p>  Hello
        // </p><p>Bye</p>" gives "Hello". The dot does not cross newlines, so a paragraph that
        // spans lines does not match.
        Match m = Regex.Match(file, @"<p>\s*(.+?)\s*</p>");
        if (m.Success)
        {
            return m.Groups[1].Value;
        }
        return String.Empty;
    }
    


    string GetFirstImage(string file)
    {
        // Captures from just after src= up to the nearest following "auto"; for
        // src="pic.jpg?fit=auto the group is "pic.jpg?fit= and the caller strips the quote.
        Match m = Regex.Match(file, @"src=\s*(.+?)\s*?auto");
        if (m.Success)
        {
            return m.Groups[1].Value;
        }
        return String.Empty;
    }

    public class items
    {
        public string title;
        public string category;
        public string guid;
        public string link;
        public string pubDate;
        public string description;
        public string content;

        public string mediaContent;
        public Texture mediaImage;
    }

    /// <summary>
    /// As a struct, a new channel has a null item list, which is what the exception branches leave
    /// behind.
    /// </summary>
    public struct channel
    {
        public string title;
        public string link;
        public string description;
        public string content;

        public string mediaContent;

        public List<items> item;
    }
}
