/*
 * Serves as a base control for input pages hosted in a dialog. It stores a title, button texts,
 * confirm-button visibility and an icon as plain properties, and draws nothing itself. Derived
 * pages override OnConfirm and OnCancel to give their own answer. They call OnUpdateGUI,
 * OnConfirmClose and OnCancelClose to raise GUIChanged, ConfirmClose and CancelClose for any
 * subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

 

namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
    public class UserInputBase : UserControl
    {
        public event EventHandler GUIChanged = null;

        public event EventHandler ConfirmClose = null;

        public event EventHandler CancelClose = null;

        

        /// <summary>
        /// These defaults apply until a derived page or a caller assigns the properties below. The
        /// setters only store values and trigger no redraw or event.
        /// </summary>
        protected string m_Title = "UserInputBase";

        protected string m_ConfirmButtonText = "OK";

        protected string m_CancelButtonText = "Cancel";

        protected bool m_ConfirmButtonVisible = true;


        protected Icon m_DialogIcon = null;

        private System.ComponentModel.IContainer components = null;

		public UserInputBase()
        {
            InitializeComponent();
        }



        public string Title
        {
            get
            {
                return this.m_Title;
            }
            set
            {
                this.m_Title = value;
            }
        }

    

        public bool ConfirmButtonVisible
        {
            get
            {
                return this.m_ConfirmButtonVisible;
            }
            set
            {
                this.m_ConfirmButtonVisible = value;
            }
        }

        

        public string ConfirmButtonText
        {
            get
            {
                return this.m_ConfirmButtonText;
            }
            set
            {
                this.m_ConfirmButtonText = value;
            }
        }

        

        public string CancelButtonText
        {
            get
            {
                return this.m_CancelButtonText;
            }
            set
            {
                this.m_CancelButtonText = value;
            }
        }


        
        public Icon DialogIcon
        {
            get
            {
                return this.m_DialogIcon;
            }
            set
            {
                this.m_DialogIcon = value;
            }
        }
	

        

        /// <summary>
        /// Both methods return true in every case here, and a derived page overrides them to give
        /// its own answer to the caller.
        /// </summary>
        public virtual bool OnConfirm()
        {
            return true;
        }

        public virtual bool OnCancel()
        {
            return true;
        }



		/// <summary>
		/// Each raise method checks for subscribers first, because an event with none is null. It
		/// passes this control as sender with empty arguments.
		/// </summary>
		protected void OnUpdateGUI()
		{
			if (this.GUIChanged != null)
			{
				this.GUIChanged(this, new EventArgs());
			}
		}

		protected void OnConfirmClose()
		{
			if (this.ConfirmClose != null)
			{
				this.ConfirmClose(this, new EventArgs());
			}
		}

		protected void OnCancelClose()
		{
			if (this.CancelClose != null)
			{
				this.CancelClose(this, new EventArgs());
			}
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UserInputBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "UserInputBase";
            this.Size = new System.Drawing.Size(158, 79);
            this.ResumeLayout(false);
        }
    }
}
