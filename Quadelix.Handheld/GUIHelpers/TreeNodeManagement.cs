using System.Collections;
using System.Windows.Forms;
using Quadelix.Classes;

namespace Quadelix.GUIHelpers
{
    public partial class TreeNodeManagement
    {
        /// <summary>
        /// Maps a node path key such as "-0-2" to the file location of that node; it fills only for
        /// nodes that carry a SourceURL attribute.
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
        public static TreeNode CreateTreeNode(string tnText)
        {
            return new TreeNode(tnText);
        }

    }


}
