// Stand-in for the shared language library (MultiLanguageUtils): reads the program's plain XML
// language files. Written from PlutoManager's calls. File format:
//   <Language>
//     <Section name="FormMain"><Item key="ToolStripMenuItem_Config" text="Settings" /></Section>
//   </Language>
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Nova.Resource.Language
{
    /// <summary>
    /// Reads texts from a language file: one section into a table, or a window's section onto its
    /// controls and menu items by name.
    /// </summary>
    public static class MultiLanguageUtils
    {
        /// <summary>
        /// Replaces <paramref name="table"/> with the key → text pairs of one section; a missing
        /// file or section gives an empty table, so callers fall back to their default texts.
        /// </summary>
        public static void ReadLanguageResource(string langFile, string section, ref Hashtable table)
        {
            table = new Hashtable();
            XmlElement sectionNode = FindSection(langFile, section);
            if (sectionNode == null)
            {
                return;
            }
            foreach (XmlElement item in sectionNode.SelectNodes("Item"))
            {
                table[item.GetAttribute("key")] = item.GetAttribute("text");
            }
        }

        /// <summary>
        /// Sets the texts of a window from the section named by its Name: the item keyed by that
        /// Name sets its own Text, the others the child controls and tool strip items of that Name.
        /// </summary>
        public static void UpdateLanguage(string langFile, System.Windows.Forms.Control control)
        {
            Hashtable table = null;
            ReadLanguageResource(langFile, control.Name, ref table);
            if (table.Count == 0)
            {
                return;
            }
            if (table.ContainsKey(control.Name))
            {
                control.Text = (string)table[control.Name];
            }
            ApplyToChildren(control, table);
        }

        private static void ApplyToChildren(System.Windows.Forms.Control parent, Hashtable table)
        {
            foreach (System.Windows.Forms.Control child in parent.Controls)
            {
                if (child.Name.Length > 0 && table.ContainsKey(child.Name))
                {
                    child.Text = (string)table[child.Name];
                }
                ToolStrip strip = child as ToolStrip;
                if (strip != null)
                {
                    ApplyToItems(strip.Items, table);
                }
                ApplyToChildren(child, table);
            }
        }

        private static void ApplyToItems(ToolStripItemCollection items, Hashtable table)
        {
            foreach (ToolStripItem item in items)
            {
                if (!string.IsNullOrEmpty(item.Name) && table.ContainsKey(item.Name))
                {
                    item.Text = (string)table[item.Name];
                }
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                {
                    ApplyToItems(dropDown.DropDownItems, table);
                }
            }
        }

        private static XmlElement FindSection(string langFile, string section)
        {
            if (string.IsNullOrEmpty(langFile) || !File.Exists(langFile))
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(langFile);
            }
            catch (XmlException)
            {
                return null;
            }
            foreach (XmlElement node in doc.DocumentElement.SelectNodes("Section"))
            {
                if (node.GetAttribute("name") == section)
                {
                    return node;
                }
            }
            return null;
        }
    }
}
