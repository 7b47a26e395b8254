namespace Tobii.QuavaRia.Utilities.Settings
{
    /// <summary>
    ///     A store of settings objects, at most one per type, read from and written to a backing
    ///     storage.
    /// </summary>
    public interface IStoreSettings
    {
        /// <summary>
        ///     Reads the objects from the backing storage.
        /// </summary>
        void Initialize();

        /// <summary>
        ///     Writes the objects to the backing storage.
        /// </summary>
        void Commit();

        bool HasObject<T>() where T : class, new();

        T GetObject<T>() where T : class, new();

        /// <summary>
        ///     Adds the object, replacing the stored object of its type.
        /// </summary>
        void AddObject<T>(T value) where T : class, new();
    }
}
