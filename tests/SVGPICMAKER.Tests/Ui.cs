using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SVGPICMAKER.Tests
{
	/// <summary>
	/// Drives the program's own forms as a user would: it calls their handlers and answers, in
	/// order, the modal dialogs that those handlers open.
	/// </summary>
	static class Ui
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Mono's file dialogs open at the folder they last used, or at the desktop once that
		/// folder is gone; a desktop that doesn't exist makes them refuse every path.
		/// </summary>
		static Ui()
		{
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
		}

		public static object Call(object o, string name, params object[] args)
		{
			foreach (MethodInfo m in o.GetType().GetMethods(All))
			{
				if (m.Name != name || m.GetParameters().Length != args.Length) continue;
				try { return m.Invoke(o, args); }
				catch (TargetInvocationException e) { throw e.InnerException; }
			}
			throw new MissingMethodException(name);
		}

		/// <summary>Runs an event handler as a click does.</summary>
		public static void Click(object o, string handler)
		{
			Call(o, handler, null, EventArgs.Empty);
		}

		public static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, All).GetValue(o);
		}

		public static void Set(object o, string field, object value)
		{
			o.GetType().GetField(field, All).SetValue(o, value);
		}

		/// <summary>
		/// Runs act; each modal form that opens meanwhile, also while an answer runs, gets the
		/// next answer. One that opens when no answer is left is closed, and the test fails with
		/// its title; an answer that fails fails the test. Either way every modal form still
		/// open is closed. An answer runs outside the timer's tick, as Mono fires no tick while
		/// one runs.
		/// </summary>
		public static void Answer(Action act, params Action<Form>[] answers)
		{
			Queue<Action<Form>> todo = new Queue<Action<Form>>(answers);
			List<Form> seen = new List<Form>();
			string unexpected = null;
			ExceptionDispatchInfo failed = null;
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach (Form f in new ArrayList(Application.OpenForms))
				{
					if (!f.Modal || !f.Visible) continue;
					if (unexpected != null || failed != null) f.Close();
					else if (seen.Contains(f)) continue;
					else if (todo.Count == 0) { unexpected = f.Text; f.Close(); }
					else
					{
						seen.Add(f);
						Action<Form> answer = todo.Dequeue();
						f.BeginInvoke((MethodInvoker)delegate
						{
							try { answer(f); }
							catch (Exception e) { failed = ExceptionDispatchInfo.Capture(e); }
						});
					}
				}
			};
			t.Start();
			try { act(); }
			finally { t.Dispose(); }
			if (failed != null) failed.Throw();
			Assert.Null(unexpected);
			Assert.Empty(todo);
		}

		/// <summary>Presses the button that shows this text.</summary>
		public static Action<Form> Press(string text)
		{
			return f => Find(f, text).PerformClick();
		}

		/// <summary>
		/// Types a full path into a file dialog and accepts it. Mono's file view first gets time
		/// to make its picture thumbnails: its thread holds a lock while it waits on this one,
		/// and closing the dialog takes that lock.
		/// </summary>
		public static Action<Form> FileName(string path)
		{
			return f =>
			{
				for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
				foreach (Control c in f.Controls)
				{
					ComboBox cb = c as ComboBox;
					if (cb != null && cb.GetType() == typeof(ComboBox) && cb.DropDownStyle == ComboBoxStyle.DropDown) cb.Text = path;
				}
				((Button)f.AcceptButton).PerformClick();
			};
		}

		static Button Find(Control c, string text)
		{
			if (c is Button && c.Text == text) return (Button)c;
			foreach (Control k in c.Controls)
			{
				Button b = Find(k, text);
				if (b != null) return b;
			}
			return null;
		}

		/// <summary>A new empty folder for one test's files.</summary>
		public static string TempDir()
		{
			string d = Path.Combine(Path.GetTempPath(), "spam_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(d);
			return d;
		}
	}
}
