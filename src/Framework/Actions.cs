using System;

namespace PELDEBEX.Client.Framework
{
    public enum ActionID
    {
        Business_Relations_Changed
    }

    public enum ActionLevel
    {
        Global
    }

    /// <summary>
    /// Passes an action on to the program's listeners.
    /// </summary>
    public static class Actions
    {
        public static event Action<ActionID, ActionLevel, object, EventArgs> ActionPerformed;

        public static void PerformAction(ActionID id, ActionLevel level, object sender, EventArgs args)
        {
            ActionPerformed?.Invoke(id, level, sender, args);
        }
    }
}

namespace PELDEBEX.Client.Framework.Main.Shell.EventArgs
{
    /// <summary>
    /// Asks the shell to set the width of the business-relations area.
    /// </summary>
    public class SetBusinessRelationsWidthArgs : System.EventArgs
    {
        public SetBusinessRelationsWidthArgs(bool isProject)
        {
            IsProject = isProject;
        }

        public bool IsProject { get; }
    }
}
