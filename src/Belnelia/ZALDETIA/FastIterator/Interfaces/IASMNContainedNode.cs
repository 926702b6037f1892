namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    /// <summary>
    /// A node whose attributes are read within the container that reaches it.
    /// </summary>
    public interface IASMNContainedNode
    {
        /// <summary>
        /// Solver ignores pushes and always returns null, so it reads attributes with no container.
        /// </summary>
        IASMNNodeContainer CurrentContainer { get; }
        void PushContainer(IASMNNodeContainer container);
        IASMNNodeContainer PopContainer();
        bool ValidUnit(string uom);
    }
}
