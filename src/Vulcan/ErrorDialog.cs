/*
 * Shows an error's full text, either an exception's ToString or a given string, in a read-only,
 * unwrapped monospaced box with Close and Copy buttons. Each constructor must build the controls
 * before it appends the calling assembly's path to the title set there.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

namespace Vulcan
{
    public class ErrorDialog : Form
    {

        public TextBox ErrorText;
        private Button CloseButton;
        private Button CopyButton;

        private System.ComponentModel.IContainer components;

        public ErrorDialog(Exception e)
        {
            InitializeComponent();

            this.Text = this.Text + Assembly.GetCallingAssembly().Location;
            ErrorText.Text = e.ToString();
            ErrorText.Select(0, 0);
        }

        public ErrorDialog(string txt)
        {
            InitializeComponent();

            this.Text = this.Text + Assembly.GetCallingAssembly().Location;
            ErrorText.Text = txt;
            ErrorText.Select(0, 0);
        }

        private void InitializeComponent()
        {
            this.ErrorText = new System.Windows.Forms.TextBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.CopyButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.ErrorText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.ErrorText.BackColor = System.Drawing.SystemColors.Window;
            this.ErrorText.CausesValidation = false;
            this.ErrorText.Font = new System.Drawing.Font("Consolas", 8F);
            this.ErrorText.Location = new System.Drawing.Point(13, 12);
            this.ErrorText.Multiline = true;
            this.ErrorText.Name = "ErrorText";
            this.ErrorText.ReadOnly = true;
            this.ErrorText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.ErrorText.Size = new System.Drawing.Size(782, 279);
            this.ErrorText.TabIndex = 0;
            this.ErrorText.WordWrap = false;

            this.CloseButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.CloseButton.CausesValidation = false;
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.CloseButton.Location = new System.Drawing.Point(302, 297);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(75, 23);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;

            this.CopyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.CopyButton.Location = new System.Drawing.Point(383, 297);
            this.CopyButton.Name = "CopyButton";
            this.CopyButton.Size = new System.Drawing.Size(122, 23);
            this.CopyButton.TabIndex = 2;
            this.CopyButton.Text = "&Copy To Clipboard";
            this.CopyButton.UseVisualStyleBackColor = true;
            this.CopyButton.Click += new System.EventHandler(this.CopyButton_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(807, 332);
            this.Controls.Add(this.CopyButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.ErrorText);
            this.Name = "ErrorDialog";
            this.Text = "Application Error - ";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void CopyButton_Click(object sender, EventArgs e)
        {
            // Passing true keeps the text on the clipboard after the application exits.
            Clipboard.SetDataObject(this.ErrorText.Text, true);
        }
    }
}
