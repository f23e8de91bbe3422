/*
 * Base for commands: subclasses implement Execute and may report success or failure through the
 * optional callback kept in CommandCallback.
 */
using System;

namespace Syroza.Selbevio.Commands
{
    public abstract class BaseCommand
    {
        protected Action<bool> CommandCallback { get; set; }

        #region Constructors
        public BaseCommand (Action<bool> callback = null)
        {
            CommandCallback = callback;
        }
        #endregion

        #region Public Methods
        public abstract void Execute();
        #endregion

    }
}
