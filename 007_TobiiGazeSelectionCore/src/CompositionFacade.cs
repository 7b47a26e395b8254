/*
 * Wraps a MEF composition container so callers can fetch a single export by its "Id" metadata or
 * by contract name, and can compose attributed parts into it. Any lookup that finds nothing throws
 * ArgumentException instead of returning null.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.Linq;

namespace Tobii.GazeSelection.Core
{
    public class CompositionFacade : ICompositionFacade
    {
        private readonly CompositionContainer _container;
        
        public CompositionFacade(CompositionContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _container = container;
        }

        public T GetExportWithId<T>(string id)
        {
            // Scans every export of T with dictionary metadata and takes the first whose "Id"
            // entry equals id, so among duplicate Ids the first one the container yields wins.
            var foundTrigger = _container.GetExports<T, System.Collections.Generic.IDictionary<string, object>>()
                                         .FirstOrDefault(lazy => (string)lazy.Metadata["Id"] == id);
            if (foundTrigger != null)
            {
                // Reading Value creates the part, or returns the existing instance, only once a
                // match is found.
                return foundTrigger.Value;
            }

            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                                                      "Could not find export with id {0}", id));
        }

        /// <summary>
        /// Unlike GetExportWithId, this matches on the MEF contract name, not on metadata.
        /// </summary>
        public T GetExportByContractName<T>(string contractName)
        {
            var foundItem = _container.GetExport<T>(contractName);
            if (foundItem == null)
            {
                throw new ArgumentException(
                    String.Format( CultureInfo.InvariantCulture,
                                   "Could not find export with name {0}", contractName));
            }

            return foundItem.Value;
        }

        public void ComposeParts(params object[] attributedParts)
        {
            // Adds the given objects as parts, so their exports become available and their imports
            // are satisfied.
            _container.ComposeParts(attributedParts);
        }
    }
}
