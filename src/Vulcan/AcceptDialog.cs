/*
 * Prompts for one line of text in a fixed modal box titled ACCEPT; its OK button, also bound to
 * Enter, closes the box.
 */
using System;
using System.Windows.Forms;

namespace Vulcan
{
    class AcceptDialog : Form
    {
        private Label PromptText;
        private TextBox InputText;
        private Button OKButton;

        public AcceptDialog(string prompt)
        {
            InitializeComponent();
            
            this.PromptText.Text = prompt;
        }

        private void InitializeComponent()
        {
            this.PromptText = new System.Windows.Forms.Label();
            this.InputText = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // PromptText
            // 
            this.PromptText.AutoSize = true;
            this.PromptText.Location = new System.Drawing.Point(12, 9);
            this.PromptText.Name = "PromptText";
            this.PromptText.Size = new System.Drawing.Size(35, 13);
            this.PromptText.TabIndex = 0;
            this.PromptText.Text = "label1";
            // 
            // InputText
            // 
            this.InputText.Location = new System.Drawing.Point(15, 37);
            this.InputText.Name = "InputText";
            this.InputText.Size = new System.Drawing.Size(281, 20);
            this.InputText.TabIndex = 1;
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(303, 37);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 2;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // AcceptDialog
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ClientSize = new System.Drawing.Size(396, 70);
            this.ControlBox = false;
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.InputText);
            this.Controls.Add(this.PromptText);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AcceptDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "ACCEPT";
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        /// <summary>
        /// Shows the box modally, reads the input after it closes and then disposes the form, so
        /// each instance serves only one call.
        /// </summary>
        public string Accept()
        {
            ShowDialog();
            string result = InputText.Text;
            Dispose();
            return result;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            ((Form)(((Button)sender).Parent)).Close();
        }
    }
}
