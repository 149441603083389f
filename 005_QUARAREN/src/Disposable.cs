/*
 * Gives subclasses a two-state lifecycle. Initialize runs the InitializeObject hook only while not
 * initialized, and Dispose runs the DisposeObject hook only while not disposed. Each flag flips
 * only after its hook returns, so a hook that throws leaves the state unchanged and can be
 * retried.
 */
using System;

namespace QUARAREN
{
	public abstract class Disposable : IDisposable
	{
		public bool Disposed
		{
			get
			{
				return disposed;
			}
		}

		public bool Initialized
		{
			get
			{
				return initialized;
			}
		}

		private readonly bool disposeOnDestructor;

		private bool disposed = false;
		private bool initialized = false;

		protected Disposable(bool disposeOnDestructor = false)
		{
			this.disposeOnDestructor = disposeOnDestructor;
		}

		/// <summary>
		/// The finalizer disposes only when the constructor was given true. Otherwise the
		/// DisposeObject hook runs only through an explicit Dispose.
		/// </summary>
		~Disposable()
		{
			if (disposeOnDestructor)
			{
				Dispose();
			}
		}

		/// <summary>
		/// An initialized object is disposed first, so its InitializeObject hook runs again on a
		/// fresh state.
		/// </summary>
		public void ReInitialize()
		{
			if (initialized)
			{
				Dispose();
			}

			Initialize();
		}

		public void Initialize()
		{
			if (!initialized)
			{
				try
				{
					InitializeObject();
					initialized = true;
					disposed = false;
				}
				catch (Exception e)
				{
					throw e;
				}
			}
		}
		protected virtual void InitializeObject()
		{

		}

		/// <summary>
		/// disposed starts false, so a never-initialized object still runs the DisposeObject hook
		/// on its first Dispose.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				try
				{
					DisposeObject();
					initialized = false;
					disposed = true;
				}
				catch (Exception e)
				{
					throw e;
				}
			}
		}
		protected virtual void DisposeObject()
		{

		}
	}
}
