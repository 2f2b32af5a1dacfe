/*
 * Hosts a UserInputBase control in a modal dialog with OK and Cancel buttons and returns how the
 * dialog was closed. The static Show overloads build the form, run ShowDialog and dispose the form
 * in a finally block. A static instance field lets only one dialog be open at a time, and a second
 * call returns None at once. The hosted control supplies the title, button texts and icon, raises
 * events to refresh them or to close, and decides through OnConfirm and OnCancel whether a close
 * may go ahead.
 */
using System;
using System.Windows.Forms;

using Jalvanor.JalvaNor.Framework.ToolBox.Properties;

namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
    public partial class InputContainer : Form
    {
        // Data Members
        private bool                m_PendingCloseHandled = false;
        /// <summary>
        /// May be null; the form then shows only the buttons, and any close ends with Cancel.
        /// </summary>
        private UserInputBase       m_GUI = null;

        /// <summary>
        /// Non-null while a dialog is showing; every Show overload returns None at once in that
        /// case.
        /// </summary>
        private static InputContainer    m_Instance = null;
        
        // Methods
        private InputContainer(UserInputBase GUI)
        {
            // member values
            m_GUI = GUI;
            
            // initialize the control
            InitializeComponent();
           
            if (m_GUI != null)
            {
                Controls.Add(m_GUI);
                m_GUI.Location = new System.Drawing.Point(0, 0);
                m_GUI.Dock = DockStyle.Top;   // keeps its own height; the self-sizing dialog puts the button panel below it
                m_GUI.Visible = true;

                // set tabstop
                m_GUI.TabIndex = 0;
                btnConfirm.TabIndex = 1;
                btnCancel.TabIndex = 2;
                
                m_GUI.Select();
                Initialize();

                // The control drives the dialog through these events: GUIChanged reapplies title,
                // button texts and icon, and ConfirmClose and CancelClose behave like the OK and
                // Cancel buttons.
                m_GUI.GUIChanged += new EventHandler(m_GUI_GUIChanged);
                m_GUI.ConfirmClose += new EventHandler(m_GUI_ConfirmClose);
                m_GUI.CancelClose += new EventHandler(m_GUI_CancelClose);
            }
        }

        // Functions
        public static DialogResult Show( UserInputBase GUI )
        {
            DialogResult result = DialogResult.None;
            if (m_Instance != null) return result;

            try
            {
                // Uses the first entry of Application.OpenForms as owner, or no owner if no form
                // is open. Exceptions are swallowed and leave the result as None.
                FormCollection forms = Application.OpenForms;
                if (forms.Count > 0)
                    result = InputContainer.Show(forms[0], GUI);
                else
                    result = InputContainer.Show(null, GUI );
            }
            catch (Exception ) { }

            return result;
        }

        public static DialogResult Show(IWin32Window owner, UserInputBase GUI)
        {
            DialogResult result = DialogResult.None;
            if (m_Instance != null) return result;

            try 
            {
                // Construction and ShowDialog run inside try so that finally disposes the form and
                // clears m_Instance even on failure, which lets the next Show run.
                m_Instance = new InputContainer( GUI );
                
                if ( owner != null )
                    result = m_Instance.ShowDialog( owner );
                else
                    result = m_Instance.ShowDialog();
            }
            catch (Exception ) { result = DialogResult.Abort; }   // a failure is no plain dismissal
            finally
            {
                if ( m_Instance != null )
                {
                    m_Instance.Dispose();
                    m_Instance = null;
                }
            }

            return result;
        }

        public static DialogResult Show<T>(out T GUI)
            where T : UserInputBase, new()
        {
            DialogResult result = DialogResult.None;
            // GUI is assigned first because an out parameter needs a value on every path,
            // including the early return when a dialog is already open.
            GUI = default(T);
            if (m_Instance != null) return result;

            try
            {
                FormCollection forms = Application.OpenForms;
                if (forms.Count > 0)
                    result = InputContainer.Show<T>(forms[0], out GUI);
                else
                    result = InputContainer.Show<T>(null, out GUI);
            }
            catch (Exception ) { }

            return result;
        }

        public static DialogResult Show<T>(IWin32Window owner, out T GUI)
            where T : UserInputBase, new()
        {
            GUI = default(T);
            DialogResult result = DialogResult.None;
            if (m_Instance != null) return result;

            try
            {
                // T is created through its parameterless constructor and handed back through GUI,
                // so the caller gets the hosted control object itself.
                GUI = new T();

                m_Instance = new InputContainer( (UserInputBase)GUI );

                if (owner != null)
                    result = m_Instance.ShowDialog(owner);
                else
                    result = m_Instance.ShowDialog();
            }
            catch (Exception ) { result = DialogResult.Abort; }   // a failure is no plain dismissal
            finally
            {
                if (m_Instance != null)
                {
                    m_Instance.Dispose();
                    m_Instance = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies the control's title, confirm button visibility and both button texts onto the
        /// form. The icon is replaced only when the control supplies one; otherwise the designer's
        /// icon stays.
        /// </summary>
        private void Initialize()
        {
            Text = m_GUI.Title;
            btnConfirm.Visible = m_GUI.ConfirmButtonVisible;
            btnConfirm.Text = m_GUI.ConfirmButtonText;
            btnCancel.Text = m_GUI.CancelButtonText;
            if ( m_GUI.DialogIcon != null )
                Icon = m_GUI.DialogIcon;

            Invalidate();
        }

        private void m_GUI_GUIChanged(object sender, EventArgs e)
        {
            Initialize();
        }

        private void m_GUI_ConfirmClose(object sender, EventArgs e)
        {
            // With no hosted control there is nothing to confirm, so a confirm request ends the
            // dialog with Cancel.
            if ( m_GUI == null )
            {
                m_PendingCloseHandled = true;
                DialogResult = DialogResult.Cancel;
                Close();
                return ;
            }

            // When OnConfirm returns false the dialog stays open, so the control can refuse its
            // current input.
            if ( m_GUI.OnConfirm() )
            {
                // Set before closing so that FormClosing treats this close as already decided and
                // skips its OnCancel query.
                m_PendingCloseHandled = true;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void m_GUI_CancelClose(object sender, EventArgs e)
        {
            if ( m_GUI == null || m_GUI.OnCancel() )
            {
                m_PendingCloseHandled = true;
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Follows the same rules as m_GUI_ConfirmClose, so the OK button and the control's own
        /// confirm request behave alike.
        /// </summary>
        private void btnConfirm_Click(object sender, EventArgs e)
        {
            if ( m_GUI == null )
            {
                m_PendingCloseHandled = true;
                DialogResult = DialogResult.Cancel;
                Close();
                return ;
            }

            if ( m_GUI.OnConfirm() )
            {
                m_PendingCloseHandled = true;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (m_GUI == null || m_GUI.OnCancel())
            {
                m_PendingCloseHandled = true;
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void InputContainer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes that no button or control event started, such as the title-bar close box,
            // arrive with the flag still false. The control's OnCancel then decides, and a false
            // answer keeps the form open.
            if (m_PendingCloseHandled) return;

            if (m_GUI == null || m_GUI.OnCancel())
                DialogResult = DialogResult.Cancel;
            else
                e.Cancel = true;
        }
    }
}
