using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The program's forms run one at a time on the X display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace vsdiagview.Tests
{
	// Answers the forms that a test's call opens modally: a WinForms timer, started before the
	// call, ticks inside the form's message loop and hands each step the open form whose title
	// it names. While a step waits, or its form stays open, the newest form is closed after ten
	// seconds, so a broken job fails instead of hanging. A new Answer stops the one before.
	internal sealed class Modal
	{
		private static Modal current;
		private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		private readonly (string title, Action<Form> act)[] steps;
		private Form last;
		private int ticks;

		// The number of steps whose form opened and was answered.
		public int Answered;

		public static Modal Answer(params (string title, Action<Form> act)[] steps)
		{
			current?.timer.Stop();
			current = new Modal(steps);
			return current;
		}

		private Modal((string title, Action<Form> act)[] steps)
		{
			this.steps = steps;
			this.timer.Interval = 50;
			this.timer.Tick += this.Tick;
			this.timer.Start();
		}

		private void Tick(object sender, EventArgs e)
		{
			FormCollection forms = Application.OpenForms;
			if (this.Answered == this.steps.Length && !this.last.Visible)
			{
				this.timer.Stop();
				return;
			}
			// Newest first, so a window that a failed test left open is not taken for the one asked.
			for (int i = forms.Count - 1; i >= 0; i--)
			{
				Form form = forms[i];
				if (this.Answered < this.steps.Length && form != this.last && form.Visible && form.Text == this.steps[this.Answered].title)
				{
					this.ticks = 0;
					this.last = form;
					this.steps[this.Answered++].act(form);
					return;
				}
			}
			if (++this.ticks == 200 && forms.Count > 0)
			{
				this.ticks = 0;
				forms[forms.Count - 1].Close();
			}
		}

		// Clicks the button with this text (an & of its access key left out) on the form.
		public static bool Press(Control parent, string text)
		{
			foreach (Control control in parent.Controls)
			{
				if (control is Button && control.Text.Replace("&", "") == text)
				{
					((Button)control).PerformClick();
					return true;
				}
				if (Press(control, text))
				{
					return true;
				}
			}
			return false;
		}

		// Reads a private field of the program's code.
		public static T Field<T>(object owner, string name)
		{
			Type type = owner as Type ?? owner.GetType();
			return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).GetValue(owner is Type ? null : owner);
		}
	}
}
