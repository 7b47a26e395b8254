namespace Tobii.QuavaRia.Utilities.Settings
{
    using System;
    using System.IO;
    using Tobii.QuavaRia.Utilities.Serialization;

    /// <summary>
    ///     This class represents a repository for settings. Programmers can store
    ///     any serializable class object in the SettingsRepository collection. Programmers
    ///     can retreive objects from SettingsRepository at a later time, to restore previous
    ///     application settings.
    /// </summary>
    public sealed class SettingsRepository : IStoreSettings, IDisposable
    {
        private readonly string _fileName;
        private ContainerList _containers = new ContainerList();

        /// <summary>
        ///     Initializes a new instance of the SettingsRepository class with the specified filename as
        ///     a repository for XML-serialized objects.
        /// </summary>
        /// <param name="fileName">
        ///     The name of an XML file. The file does not have to exist in this stage.
        /// </param>
        public SettingsRepository(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            _fileName = fileName;
        }

        /// <summary>
        ///     Releases some of the resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        ///     indicates whether the method was invoked by the Dispose method.
        /// </param>
        private void Dispose(bool disposing)
        {
            _containers = null;
        }

        /// <summary>
        ///     Releases all resources held by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        ///     Gets the file associated with this repository
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        ///     Gets the file used internally to backup settings.
        /// </summary>
        public string BackupFileName
        {
            get { return _fileName + ".bak"; }
        }

        /// <summary>
        ///     Initializes the repository from its backing storage location,
        ///     configured on the constructor. If the file cannot be loaded,
        ///     the backup file is tried instead.
        /// </summary>
        /// <exception cref="SettingsException">
        ///     Settings exception.
        /// </exception>
        public void Initialize()
        {
            try
            {
                _containers = SerializationHelper.Deserialize<ContainerList>(_fileName);
                CopyFile(_fileName, BackupFileName);
            }
            catch (SerializationUtilsException exception)
            {
                // if we couldn't deserialize, try the backup file
                try
                {
                    _containers = SerializationHelper.Deserialize<ContainerList>(BackupFileName);
                    CopyFile(BackupFileName, _fileName);
                    return;
                }
                catch (SerializationUtilsException)
                {
                }

                // if we failed, we report the first exception
                throw new SettingsException("Could not load settings from file '" + _fileName + "'.", exception);
            }
        }

        /// <summary>
        ///     Writes the backing repository back to the storage file.
        /// </summary>
        /// <exception cref="SettingsException">
        ///     Settings exception.
        /// </exception>
        public void Commit()
        {
            try
            {
                SerializationHelper.Serialize(_containers, _fileName);
            }
            catch (SerializationUtilsException exception)
            {
                throw new SettingsException("Could not save settings to file " + _fileName + ".", exception);
            }
        }

        /// <summary>
        ///     Checks whether the repository has a object of the specified type.
        /// </summary>
        /// <typeparam name="T">
        ///     The type to check for.
        /// </typeparam>
        /// <returns>
        ///     True if an object of type <typeparamref name="T"/> exists, false otherwise.
        /// </returns>
        public bool HasObject<T>() where T : class, new()
        {
            return _containers.Find(typeof(T)) != null;
        }
        
        /// <summary>
        ///     Gets the object of the specified type.
        /// </summary>
        /// <typeparam name="T">
        ///     The type of the object to retrieve.
        /// </typeparam>
        /// <returns>
        ///     The object of type <typeparamref name="T"/>, or null if not found.
        /// </returns>
        public T GetObject<T>() where T : class, new()
        {
            return (T)_containers.Find(typeof(T));
        }

      /// <summary>
      ///     Adds the specified object to the settings repository.
      /// </summary>
      /// <typeparam name="T">
      ///     The type of the object to store.
      /// </typeparam>
      /// <param name="value">
      ///     The object to add.
      /// </param>
      public void AddObject<T>(T value) where T : class, new()
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }

        _containers.AddObject(value, true);
      }

      /// <summary>
      ///     Copies a file to a new location. As part of the copy, overwrite is requested.
      /// </summary>
      /// <param name="source">
      ///     The source.
      /// </param>
      /// <param name="dest">
      ///     The destination.
      /// </param>
      /// <exception cref="SettingsException">
      ///     Settings exception.
      /// </exception>
      private static void CopyFile(string source, string dest)
      {
          try
          {
              File.Copy(source, dest, true);
          }
          catch (UnauthorizedAccessException exception)
          {
              throw new SettingsException("Failed to copy file.", exception);
          }
          catch (PathTooLongException exception)
          {
              throw new SettingsException("Failed to copy file.", exception);
          }
          catch (DirectoryNotFoundException exception)
          {
              throw new SettingsException("Failed to copy file.", exception);
          }
          catch (FileNotFoundException exception)
          {
              throw new SettingsException("Failed to copy file.", exception);
          }
          catch (IOException exception)
          {
              throw new SettingsException("Failed to copy file.", exception);
          }
          catch (NotSupportedException exception)
          {
              throw new SettingsException("Failed to copy file.", exception);
          }
      }
    }
}
