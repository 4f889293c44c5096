using System.Collections;
using System.Windows.Forms;
using Quadelix.Classes;

namespace Quadelix.GUIHelpers
{
    public class TreeNodeManagement
    {
        /// <summary>
        /// Maps a node path key such as "-0-2" to the file location of that node; it fills only for
        /// nodes that carry a File attribute.
        /// </summary>
        private Hashtable m_TreeNodeTags = null;
        public Hashtable TreeNodeTags
        {
            get
            {
                if (m_TreeNodeTags == null) m_TreeNodeTags = new Hashtable();
                return m_TreeNodeTags;
            }
        }
        public TreeNode[] GenerateTree(xmlWorker xW)
        {
            // Starts the path key with an empty prefix, so top-level keys look like "-0", "-1".
            return GenerateTree(xW.getElement , "");
        }
        public TreeNode[] GenerateTree(System.Xml.XmlElement xE,string sPrefix)
        {
            TreeNode[] tn = new TreeNode[xE.ChildNodes.Count];
            int iIndex = 0;
            foreach(System.Xml.XmlNode xN in xE.ChildNodes)
            {
                tn[iIndex] = CreateTreeNode(xN.Attributes.GetNamedItem("Field").Value);
                // The child path is the parent path plus "-index", so the third child of the first
                // root gets the key "-0-2", the same key findLocation and findPrefix on the form
                // rebuild.
                tn[iIndex].Nodes.AddRange(GenerateTree((System.Xml.XmlElement)xN, sPrefix +"-"+ iIndex.ToString()));
                if (xN.Attributes.GetNamedItem("File") != null)
                {
                    // Remove before Add, because Hashtable.Add throws on a duplicate key and a new
                    // search reuses the same path keys.
                    TreeNodeTags.Remove(sPrefix + "-" + iIndex.ToString());
                    TreeNodeTags.Add(sPrefix + "-" + iIndex.ToString(), xmlWorker.RemoveIllegalChars(xN.Attributes.GetNamedItem("File").Value));
                }
                iIndex++;
            }
            return tn;
        }
        public static TreeNode CreateTreeNode(string tnText)
        {
            return new TreeNode(tnText);
        }

    }


}
