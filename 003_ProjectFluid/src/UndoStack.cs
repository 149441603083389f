using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace ProjectFluid
{
	public delegate void UndoDelegate();
	/// <summary>
	/// Pairs an undo action with the time at which it was recorded.
	/// </summary>
	struct UndoStackEntry
	{
		public float time;
		public UndoDelegate op;
	}

	/// <summary>
	/// Undo actions stamped with the scene time at which they were recorded. Rewinding the scene
	/// time runs, newest first, every action recorded later than the time rewound to.
	/// </summary>
	public class UndoStack
	{
		private readonly Stack<UndoStackEntry> entries = new Stack<UndoStackEntry>();
		private readonly ProjFluidLogger logger;
		private float currentGameTime;

		public UndoStack(ProjFluidLogger logger)
		{
			this.logger = logger;
		}

		public void Record(UndoDelegate op)
		{
			entries.Push(new UndoStackEntry { time = currentGameTime, op = op });
		}

		public void SetCurrentGameTime(float time)
		{
			currentGameTime = time;
		}

		/// <summary>
		/// Moves the current time by deltaTime (negative while rewinding) and undoes what was
		/// recorded after the new time.
		/// </summary>
		public void Undo(float deltaTime)
		{
			currentGameTime += deltaTime;
			while (entries.Count > 0 && entries.Peek().time > currentGameTime)
			{
				UndoStackEntry entry = entries.Pop();
				try
				{
					entry.op();
				}
				catch (Exception e)
				{
					logger.LogException("UndoStack", "Undo", e);
				}
			}
		}

		public void Clear()
		{
			entries.Clear();
		}
	}
}
