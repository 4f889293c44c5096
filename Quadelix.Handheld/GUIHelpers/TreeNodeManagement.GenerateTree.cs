using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

namespace Quadelix.GUIHelpers
{
    public partial class TreeNodeManagement
    {
        /// <summary>
        /// The tag table is cleared on every call, so only the keys from the latest tree are valid.
        /// </summary>
        internal System.Windows.Forms.TreeNode[] GenerateTree(System.Xml.XmlNode node, string prefix)
        {
            TreeNodeTags.Clear();
            return GenerateTreeWorker(node, prefix);
        }

        #region GenerateTree

        private System.Windows.Forms.TreeNode[] GenerateTreeWorker(System.Xml.XmlNode node,
            string prefix)
        {
            // There is one slot for each XML child. Children that fail, such as those with no Name
            // attribute, are left out, and the unused slots at the end are cut off.
            System.Windows.Forms.TreeNode[] TReturnNodes =
               new System.Windows.Forms.TreeNode[node.ChildNodes.Count];

            int TempChildNodeCount = 0;
            string TempReferenceKey = "";

            foreach (System.Xml.XmlNode ChildNode in node.ChildNodes)
            {

                try
                {

                    // sets references text
                    TempReferenceKey = prefix + "-" + TempChildNodeCount.ToString();

                    System.Windows.Forms.TreeNode[] TempChildNodes = null;

                    // recurse into the children of this xml node
                    if (ChildNode.ChildNodes.Count > 0)
                    {
                        TempChildNodes = GenerateTreeWorker(ChildNode, TempReferenceKey);
                    }

                    XmlNode SourceURLAttribute = ChildNode.Attributes.GetNamedItem("SourceURL");

                    // Get the label from the modifiers name attribute
                    TReturnNodes[TempChildNodeCount] = new System.Windows.Forms.TreeNode();

                    // If the node has no Name attribute this throws, and the catch skips the node.
                    // Text nodes have no attributes, so Attributes is null and they are skipped
                    // too.
                    TReturnNodes[TempChildNodeCount].Text = ChildNode.Attributes.GetNamedItem("Name").Value;

                    // ref
                    TReturnNodes[TempChildNodeCount].Tag = TempReferenceKey;
                    if (TempChildNodes != null)
                        TReturnNodes[TempChildNodeCount].Nodes.AddRange(TempChildNodes);

                    TempChildNodeCount++;

                    if (SourceURLAttribute != null)
                    {
                        // Add throws on a duplicate key, which can only happen if this method is
                        // called directly without the clear.
                        TreeNodeTags.Add(TempReferenceKey, SourceURLAttribute.Value);
                    }


                }
                catch (Exception ee)
                {
                    string eeString = ee.Message;
                }
            }

            Array.Resize(ref TReturnNodes, TempChildNodeCount);

            return TReturnNodes;

        }
        #endregion
    }
}
