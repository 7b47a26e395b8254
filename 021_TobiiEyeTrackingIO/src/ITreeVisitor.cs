namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Visits the nodes of a data tree.
    /// </summary>
    public interface ITreeVisitor
    {
        /// <summary>
        /// Called for each node with its depth in the tree.
        /// </summary>
        void Visit(DataTreeNode node, int nodeLevel);
    }

    public delegate void TreeVisitor(DataTreeNode node, int nodeLevel);
}
