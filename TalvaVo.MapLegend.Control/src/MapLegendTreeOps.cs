using System;
using System.Windows.Forms;
using TalvaVo.MapLegend.Core;

namespace TalvaVo.MapLegend.Control
{
    /// <summary>
    /// Tree operations.
    /// </summary>
    public class MapLegendTreeOps
    {
        #region Private Fields

        // Electronic Chart Legend TreeView reference.
        private TreeView treVar;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Performs tree operations for a TreeView.
        /// </summary>
        /// <param name="treLegend">MapLegend TreeView reference.</param>
        public MapLegendTreeOps(TreeView treLegend)
        {
            treVar = treLegend;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether a node is selected.
        /// </summary>
        public bool IsNodeSelected
        {
            get { return (treVar.SelectedNode != null); }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Collapse all nodes.
        /// </summary>
        public void CollapseAll()
        {
            TreeNodeCollection treRoot = treVar.Nodes;

            // BeginUpdate suppresses redrawing while many nodes change, and EndUpdate repaints
            // once at the end.
            treVar.BeginUpdate();
            for (int index = 0; index < treRoot.Count; index++)
            {
                CollapseExpandFromNode(treRoot[index], true);
            }

            treVar.EndUpdate();
        }

        /// <summary>
        /// Collapse node and sub-nodes from a specified node.
        /// </summary>
        public void CollapseFromSelectedNode()
        {
            if (treVar.SelectedNode != null)
            {
                treVar.BeginUpdate();
                CollapseExpandFromNode(treVar.SelectedNode, true);
                treVar.EndUpdate();
            }
        }

        /// <summary>
        /// Count visible nodes.
        /// </summary>
        public int CountVisibleNodes()
        {
            int count = 0;
            // NextVisibleNode walks across all levels in display order, so starting from the first
            // root node counts every node that is not hidden under a collapsed parent. An empty
            // tree gives zero.
            if (treVar.Nodes.Count > 0)
            {
                count++;
                TreeNode tNode = treVar.Nodes[0];
                while ((tNode = tNode.NextVisibleNode) != null)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Deletes selected node.
        /// </summary>
        public void DeleteSelectedNode()
        {
            if (IsNodeSelected)
            {
                // Remove also drops all of the node's sub-nodes.
                treVar.SelectedNode.Remove();
            }
        }

        /// <summary>
        /// Deletes all nodes.
        /// </summary>
        public void DeleteAllNodes()
        {
            treVar.BeginUpdate();
            treVar.Nodes.Clear();
            treVar.EndUpdate();
        }

        /// <summary>
        /// Edits text of selected node.
        /// </summary>
        public void EditSelectedNode(string text)
        {
            if (IsNodeSelected)
            {
                treVar.SelectedNode.Text = text;
            }
        }

        /// <summary>
        /// Expand all nodes.
        /// </summary>
        public void ExpandAll()
        {
            TreeNodeCollection treRoot = treVar.Nodes;

            treVar.BeginUpdate();
            for (int index = 0; index < treRoot.Count; index++)
            {
                CollapseExpandFromNode(treRoot[index], false);
            }

            treVar.EndUpdate();
        }

        /// <summary>
        /// Expand node and sub-nodes from a specified node.
        /// </summary>
        public void ExpandFromSelectedNode()
        {
            if (IsNodeSelected)
            {
                treVar.BeginUpdate();
                CollapseExpandFromNode(treVar.SelectedNode, false);
                treVar.EndUpdate();
            }
        }

        /// <summary>
        /// Find Node with Text by Ignoring Case.
        /// Searches the given node collection for a node with the given Text, ignoring case.
        /// </summary>
        /// <param name="treNodeCol">TreeView node collection.</param>
        /// <param name="text">Text to search for.</param>
        /// <returns>Node with given text.</returns>
        public static TreeNode FindNodeByTextIgnoreCase(
            TreeNodeCollection treNodeCol, string text)
        {
            // Both sides are lowered with the current culture before comparing. Only the given
            // collection is searched, not its sub-nodes, and the first match in index order is
            // returned, or null if none matches.
            string findText = text.ToLower();
            for (int index = 0; index < treNodeCol.Count; index++)
            {
                TreeNode node = treNodeCol[index];
                if (findText.Equals(node.Text.ToLower()))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Move Down Selected Node.
        /// </summary>
        public void MoveDownSelectedNode()
        {
            if (IsNodeSelected)
            {
                TreeNode selNode = treVar.SelectedNode;
                // A root node has no parent, so its siblings are the TreeView's own Nodes
                // collection.
                TreeNode parentNode = selNode.Parent;
                TreeNodeCollection nodeCol;
                if (parentNode != null)
                {
                    nodeCol = parentNode.Nodes;
                }
                else
                {
                    nodeCol = treVar.Nodes;
                }

                int index = nodeCol.IndexOf(selNode);
                // Only moves when a next sibling exists. The last node in its collection is left
                // where it is.
                if (index + 1 < nodeCol.Count)
                {
                    // Move the next node above the selected one.
                    TreeNode downNode = nodeCol[index + 1];
                    // The removed node comes back collapsed, so its expanded state is saved to
                    // restore it below.
                    bool isExpanded = downNode.IsExpanded;
                    nodeCol.RemoveAt(index + 1);
                    // Moving the lower sibling up by one gives the same order as moving the
                    // selected node down, and keeps the selected node in the collection.
                    nodeCol.Insert(index, downNode);
                    if (isExpanded)
                    {
                        downNode.Expand();
                    }
                }
            }
        }

        /// <summary>
        /// Move node from a specified index to a new index.
        /// </summary>
        public void MoveNode(TreeNodeCollection treNodeColl, int fromIndex, int toIndex)
        {
            // Moving onto the same index would only remove and re-add the node, so it returns
            // early without touching the tree.
            if (fromIndex == toIndex)
            {
                return;
            }

            treVar.BeginUpdate();
            try
            {
                TreeNode treNode = treNodeColl[fromIndex];
                // Removing and re-inserting a node loses its expanded state, so it is captured
                // first and restored after the move.
                bool isExpanded = treNode.IsExpanded;
                treNodeColl.RemoveAt(fromIndex);
                // After RemoveAt, every index above fromIndex shifts down by one, so toIndex now
                // points one slot further along than it did. With five nodes, moving 1 to 4 leaves
                // four nodes, and toIndex 4 equals Count, so the node is appended.
                if (fromIndex < toIndex)
                {
                    // Insert at an index equal to Count would also work, but Add makes the append
                    // case explicit.
                    if (toIndex == treNodeColl.Count)
                    {
                        treNodeColl.Add(treNode);
                    }
                    else
                    {
                        treNodeColl.Insert(toIndex, treNode);
                    }
                }
                else
                {
                    treNodeColl.Insert(toIndex, treNode);
                }

                if (isExpanded)
                {
                    treNode.Expand();
                }

                // Need to set the selected node again.
                treVar.SelectedNode = treNode;
            }
            catch (Exception ex)
            {
                // The update lock is released before rethrowing, otherwise the TreeView would stay
                // frozen. The original exception is kept as the inner exception.
                treVar.EndUpdate();
                throw new Exception("MoveNode(): " + ex.Message, ex);
            }

            treVar.EndUpdate();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Recurses depth-first, so every descendant is collapsed or expanded before its own node.
        /// Children stay in the collection while they change state, so index-based iteration over
        /// them is stable.
        /// </summary>
        private static void CollapseExpandFromNode(
            TreeNode treNode, bool isCollapse)
        {
            for (int index = 0; index < treNode.Nodes.Count; index++)
            {
                CollapseExpandFromNode(treNode.Nodes[index], isCollapse);
            }

            if (isCollapse)
            {
                treNode.Collapse();
            }
            else
            {
                treNode.Expand();
            }
        }

        #endregion Private Methods
    }
}
