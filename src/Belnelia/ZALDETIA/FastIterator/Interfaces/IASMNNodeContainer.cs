namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    /// <summary>
    /// A container that carries a path, a unit and user attributes for the nodes it reaches.
    /// </summary>
    public interface IASMNNodeContainer
    {
        object GetContainerAttribute(string name);
        void RemoveContainerAttribute(string name);
        string Path { get; }
        void SetContainerAttribute(string name, object value);
        string[] ContainerAttributeNames();
        string Unit { get; set; }
        /// <summary>
        /// Copies state from another container. FIReference declares it abstract, so each subclass
        /// defines what is copied.
        /// </summary>
        void InitializeContainer(IASMNNodeContainer source);
    }
}
