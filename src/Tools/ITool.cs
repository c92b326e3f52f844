/*
 * Base class for editing tools that act on one document of type T and draw with a context of type
 * C. Activate and Deactivate bracket the tool's use and tie OnDocChangedEvent to the document's
 * change event. Every input, render and clipboard hook is an empty virtual, so a subclass
 * overrides only what it handles, and every capability flag defaults to off except CanUse.
 */
using System.Windows.Forms;
using Microsoft.DirectX;

namespace ToolFramework.Tools
{
	public abstract class ITool<T, C>
		where T : ToolDocument
		where C : ToolRenderContext
	{
		private T m_doc;

		public ITool( T doc )
		{
			m_doc = doc;
		}

		/// <summary>
		/// The handler is subscribed before OnActivate runs, so the subclass hears document changes
		/// from the start. A null document skips subscription, and calling Activate twice without
		/// Deactivate subscribes twice, so the handler then runs twice per change.
		/// </summary>
		public void Activate()
		{
			if( m_doc != null ) m_doc.OnDocChangedEvent += OnDocChangedEvent;
			OnActivate();
		}

		/// <summary>
		/// This mirrors Activate in reverse order: OnDeactivate runs while the tool is still
		/// subscribed.
		/// </summary>
		public void Deactivate()
		{
			OnDeactivate();
			if( m_doc != null ) m_doc.OnDocChangedEvent -= OnDocChangedEvent;
		}

		protected virtual void OnActivate()
		{
		}

		protected virtual void OnDeactivate()
		{
		}

		public abstract string			Name { get; }
		public virtual string			Status { get { return string.Empty; } }
		public virtual bool				CanCut { get { return false; } }
		public virtual bool				CanCopy { get { return false; } }
		public virtual bool				CanPaste { get { return false; } }
		public virtual bool				CanUse { get { return true; } }
		public virtual Keys				HotKey { get { return Keys.None; } }

		public virtual void OnContextMenu( Vector2 levelPos )
		{
		}

		public virtual void OnMouseMove( Vector2 levelPos, MouseEventToolArgs e )
		{
		}

		public virtual void OnMouseDown( Vector2 levelPos, MouseEventToolArgs e )
		{
		}

		public virtual void OnMouseUp( Vector2 levelPos, MouseEventToolArgs e )
		{
		}

		public virtual void OnMouseDoubleClick( Vector2 levelPos, MouseEventToolArgs e )
		{
		}

		public virtual void OnKeyDown( KeyEventArgs e )
		{
		}

		public virtual void Render( C context )
		{
		}

		/// <summary>
		/// This runs when the document raises OnDocChangedEvent while the tool is active, and it
		/// receives the command that caused the change.
		/// </summary>
		protected virtual void OnDocChangedEvent( ToolDocument doc, ToolCommands.ToolCommand cmd )
		{
		}

		public virtual void Cut()
		{
		}
		public virtual void Copy()
		{
		}
		public virtual void Paste()
		{
		}

		public T Document { get { return m_doc; } }
	}
}
