using System;
using System.Windows.Forms;

namespace TalvaVo.Windows.Controls {
	///<summary>
	/// Klasa służąca do operowania na obiektach TreeView.
	///</summary>
	public class TreeViewOps {
		private TreeView treVar;
		public bool IsNodeSelected {
			get { return ( treVar.SelectedNode != null ); }
		}

		///<summary>
		/// Tworzy obiekt zapewniający operacje na przekazanym w parametrze
		/// obiekcie typu <code>TreeView</code>.
		///</summary>
		public TreeViewOps(TreeView treLegend) {
			treVar = treLegend;
		}

		///<summary>
		/// Zamyka wszystkie węzły w <code>TreeView</code>.
		///</summary>
		public void CollapseAll() {
			TreeNodeCollection treNodesVar = treVar.Nodes;
			treVar.BeginUpdate();
			for( int i = 0; i < treNodesVar.Count; i++ ) {
				CollapseExpandFromNode(treNodesVar[i], true);
			}
			treVar.EndUpdate();
		}

		///<summary>
		/// Zamyka wszystkie węzły poczynając od węzła aktualnie wybranego
		/// w operowanym obiekcie <code>TreeView</code>.
		///</summary>
		public void CollapseFromSelectedNode() {
			if( treVar.SelectedNode != null ) {
				treVar.BeginUpdate();
				CollapseExpandFromNode(treVar.SelectedNode, true);
				treVar.EndUpdate();
			}
		}

		///<summary>
		/// Zlicza widzialne węzły w operowanym obiekcie <code>TreeView</code>.
		///</summary>
		public int CountVisibleNodes() {
			int nodesCountVar = 0;
			// An empty tree gives 0; otherwise the first root always counts as visible.
			if( treVar.Nodes.Count > 0 ) {
				nodesCountVar++;
				TreeNode treNodeVar = treVar.Nodes[0];
				// Walks only expanded branches; children of collapsed nodes are never counted.
				// Example: two roots, the first expanded with three children, gives 5.
				while( (treNodeVar = treNodeVar.NextVisibleNode) != null ) {
					nodesCountVar++;
				}
			}
			return nodesCountVar;
		}

		///<summary>
		/// Usuwa zaznaczony węzeł z operowanego obiektu <code>TreeView</code>.
		///</summary>
		public void DeleteSelectedNode() {
			if( IsNodeSelected ) {
				treVar.SelectedNode.Remove();
			}
		}

		///<summary>
		/// Usuwa wszystkie węzły z operowanego obiektu <code>TreeView</code>.
		///</summary>
		public void DeleteAllNodes() {
			treVar.BeginUpdate();
			treVar.Nodes.Clear();
			treVar.EndUpdate();
		}

		///<summary>
		/// Edytuje tekst aktualnie wybranego węzła w operowanym
		/// obiekcie <code>TreeView</code>.
		///</summary>
		public void EditSelectedNode(string text) {
			if( IsNodeSelected ) {
				treVar.SelectedNode.Text = text;
			}
		}

		///<summary>
		/// Rozwija wszystkie węzły w operowanym obiekcie <code>TreeView</code>.
		///</summary>
		public void ExpandAll() {
			TreeNodeCollection treNodesVar = treVar.Nodes;
			treVar.BeginUpdate();
			for( int i = 0; i < treNodesVar.Count; i++ ) {
				CollapseExpandFromNode(treNodesVar[i], false);
			}
			treVar.EndUpdate();
		}

		///<summary>
		/// Rozwija wszystkie węzły poczynając od węzła aktualnie wybranego w
		/// operowanym obiekcie <code>TreeView</code>.
		///</summary>
		public void ExpandFromSelectedNode() {
			if( treVar.SelectedNode != null ) {
				treVar.BeginUpdate();
				CollapseExpandFromNode(treVar.SelectedNode, false);
				treVar.EndUpdate();
			}
		}

		///<summary>
		/// Wyszukuje w obiekcie <code>treNodeCol</code> węzeł
		/// zawierający ciąg znaków przekazany w <code>text</code>.
		/// Nie uwzględnia wielkości liter szukanego węzła.
		///</summary>
		public static TreeNode FindNodeByTextIgnoreCase(TreeNodeCollection treNodeCol, string text) {
			// Compares whole texts, not substrings, and only among the direct members of the
			// collection. The first match wins; null when none match.
			string textLower = text.ToLower();
			for( int i = 0; i < treNodeCol.Count; i++ ) {
				TreeNode nodeVar = treNodeCol[i];
				if( textLower.Equals(nodeVar.Text.ToLower()) ) {
					return nodeVar;
				}
			}
			return null;
		}

		///<summary>
		/// Przenosi w dół zaznaczony węzeł w wybranym obiekcie
		/// <code>TreeView</code>.
		///</summary>
		public void MoveDownSelectedNode() {
			if( IsNodeSelected ) {
				TreeNode treNodeSelVar = treVar.SelectedNode;
				TreeNode treNodeParentVar = treNodeSelVar.Parent;
				
				TreeNodeCollection treNodeCol;
				if( treNodeParentVar != null ) {
					treNodeCol = treNodeParentVar.Nodes;
				}
				else {
					treNodeCol = treVar.Nodes;
				}
				int idx = treNodeCol.IndexOf(treNodeSelVar);

				// The last node in its collection stays put.
				if( idx + 1 < treNodeCol.Count ) {
					// Moves the node by lifting its lower neighbour above it, so the selected node
					// is never removed and keeps its selection.
					TreeNode treNode = treNodeCol[idx + 1];
					// Removing a node collapses its display, so the expanded state is saved and
					// restored after reinsertion.
					bool isExpanded = treNode.IsExpanded;
				
					// remove node
					treNodeCol.RemoveAt(idx + 1);

					treNodeCol.Insert(idx, treNode);
					if( isExpanded ) {
						treNode.Expand();
					}
				}
			}
		}

		///<summary>
		/// Przenosi węzeł w kolekcji <code>treNodeColl</code> z pozycji
		/// <code>fromIndex</code> na pozycję <code>toIndex</code>.
		///</summary>
		public void MoveNode(TreeNodeCollection treNodeColl, int fromIndex, int toIndex) {
			if( fromIndex == toIndex ) {
				return;
			}
			treVar.BeginUpdate();
			try {
				TreeNode treNode = treNodeColl[fromIndex];
				bool isExpanded = treNode.IsExpanded;
				bool isSelected = (treVar.SelectedNode == treNode);
				
				treNodeColl.RemoveAt(fromIndex);
				
				if( fromIndex < toIndex ) {
					// After removal the collection is one shorter, so a target equal to the new
					// Count means append.
					if( toIndex == treNodeColl.Count ) {
						treNodeColl.Add(treNode);
					}
					else {
						treNodeColl.Insert(toIndex, treNode);
					}
				}
				else {
					treNodeColl.Insert(toIndex, treNode);
				}

				if( isExpanded ) {
					treNode.Expand();
				}
				if( isSelected ) {
					treVar.SelectedNode = treNode;
				}
			}
			catch( Exception exVar ) {
				treVar.EndUpdate();
				throw new Exception("MoveNode(): " + exVar.Message, exVar);
			}
			treVar.EndUpdate();
		}

		/// <summary>
		/// Children are handled before their parent, so a collapse affects the whole subtree, not
		/// just the top level.
		/// </summary>
		private static void CollapseExpandFromNode(TreeNode treNode, bool isCollapse) {
			for( int i = 0; i < treNode.Nodes.Count; i++ ) {
				CollapseExpandFromNode(treNode.Nodes[i],isCollapse);
			}
			if( isCollapse ) {
				treNode.Collapse();
			}
			else {
				treNode.Expand();
			}
		}
	}
}
