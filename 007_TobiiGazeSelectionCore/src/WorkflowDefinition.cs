/*
 * Immutable record of a named workflow: its name, the ordered part names it is built from, and the
 * activation methods listed as sticky. It is validated so that the name is non-empty and at least
 * one part is given.
 */
using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Core
{
    public class WorkflowDefinition
    {
        /// <summary>
        /// Form with no sticky activation methods; it passes an empty list on.
        /// </summary>
        public WorkflowDefinition(string workflowName, params string[] parts)
            : this(workflowName, new List<ActivationMethod>(), parts)
        {
        }

        public WorkflowDefinition(string workflowName, IEnumerable<ActivationMethod> stickyActivationMethods, params string[] parts)
        {
            if (workflowName == null)
            {
                throw new ArgumentNullException("workflowName");
            }

            // Null was rejected above, so this branch only catches the empty string.
            if (String.IsNullOrEmpty(workflowName)) 
            {
                throw new ArgumentException("workflowName cannot be empty string");
            }

            if (parts == null)
            {
                throw new ArgumentNullException("parts");
            }

            if (parts.Length == 0)
            {
                throw new ArgumentException("Workflow must be composed of at least one part.");
            }

            WorkflowName = workflowName;
            // The array is stored as given, not copied. If a caller passes an existing array
            // instead of separate arguments, later changes to that array show through
            // WorkflowParts.
            WorkflowParts = parts;
            // Copied into a new list, so later changes to the caller's sequence do not show here.
            // A null sequence makes the List constructor throw ArgumentNullException.
            StickyActivationMethods = new List<ActivationMethod>(stickyActivationMethods);
        }

        public String WorkflowName { get; private set; }

        public IEnumerable<String> WorkflowParts { get; private set; }

        public IEnumerable<ActivationMethod> StickyActivationMethods { get; private set; }
    }
}
