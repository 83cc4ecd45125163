// A scope around one user edit of the tree: it is saved when the scope closes with a change, and it can be undone.
namespace FTM.Shared.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FTM.Data;

    /// <summary>
    /// One edit scope. Begin puts the outermost scope on the current DataManager's undo stack, and
    /// Dispose closes the scope and saves if the data changed.
    /// </summary>
    public class CommandBoundary : IDisposable
    {
        private readonly List<FTMCommand> _commands = new List<FTMCommand>();
        private DataManager _db;
        private CommandBoundary _outer;
        private string _snapshot;
        private bool _closed;

        /// <summary>
        /// With no current DataManager the scope does nothing: Close returns false, so Dispose and
        /// Cancel neither save nor touch the stack.
        /// </summary>
        protected internal void Begin()
        {
            _db = DataManager.Current;
            if (_db == null)
            {
                return;
            }

            // The snapshot from before the edits is compared in Dispose and restored by Undo.
            _snapshot = _db.Serialize(false);
            // Only the outermost scope, found while the depth is still 0, goes on the undo stack.
            // The stack keeps at most 50 scopes and drops the oldest.
            if (_db.BoundaryDepth++ == 0)
            {
                _db.UndoStack.Add(this);
                if (_db.UndoStack.Count > 50)
                {
                    _db.UndoStack.RemoveAt(0);
                }
            }
            else
            {
                // A scope inside another is undone with it.
                _outer = _db.UndoStack.LastOrDefault();
            }
        }

        /// <summary>
        /// A nested scope records its commands on the outer scope, so undoing the outer scope
        /// unexecutes them too.
        /// </summary>
        public void Add(FTMCommand command)
        {
            (_outer ?? this)._commands.Add(command);
        }

        public void Dispose()
        {
            // Saves when the data is marked dirty or when its serialized form differs from the
            // snapshot. A second Dispose finds the scope closed and does nothing.
            if (Close() && (_db.IsDirty || _db.Serialize(false) != _snapshot))
            {
                _db.Save();
            }
        }

        /// <summary>
        /// Takes the scope off the undo stack without saving and without restoring the snapshot.
        /// </summary>
        protected void Cancel()
        {
            if (Close())
            {
                _db.UndoStack.Remove(this);
            }
        }

        /// <summary>
        /// Unexecutes the commands newest first, then restores the snapshot and saves.
        /// </summary>
        internal void Undo()
        {
            for (var i = _commands.Count - 1; i >= 0; i--)
            {
                _commands[i].Unexecute();
            }

            Close();
            _db.Restore(_snapshot);
            _db.Save();
        }

        private bool Close()
        {
            if (_closed || _db == null)
            {
                return false;
            }

            _closed = true;
            _db.BoundaryDepth = Math.Max(0, _db.BoundaryDepth - 1);
            return true;
        }
    }

    public abstract class FTMCommand
    {
        public abstract void Execute();

        public abstract void Unexecute();
    }

    public class CommandManager
    {
        public int GetBookmark() => DataManager.Current?.UndoStack.Count ?? 0;

        public void Undo() => Undo(GetBookmark() - 1);

        /// <summary>
        /// Pops and undoes scopes, newest first, until the stack count equals the bookmark. For
        /// example, with count 5 and bookmark 3, two scopes are undone. A negative bookmark is
        /// treated as 0.
        /// </summary>
        public void Undo(int bookmark)
        {
            var stack = DataManager.Current?.UndoStack;
            while (stack != null && stack.Count > Math.Max(0, bookmark))
            {
                var boundary = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                boundary.Undo();
            }
        }
    }
}
