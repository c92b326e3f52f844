/*
 * Dialog that lists tag strings beside the value Util.HashString gives for each. The user can add,
 * rename and remove tags, and the edited list is returned through Tags. The hash column is
 * refreshed whenever a tag is added or a label edit ends, while Tags reads only the first column,
 * in list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Core.Sys.Utils;

namespace ToolFramework
{
    namespace Forms
    {
        public class EditTagsForm : Form
        {
            private System.Windows.Forms.Button buttonOK;
            private System.Windows.Forms.Button buttonCancel;
            private System.Windows.Forms.ListView listViewTags;
            private System.Windows.Forms.ColumnHeader columnHeaderName;
            private System.Windows.Forms.ColumnHeader columnHeaderHash;
            private System.Windows.Forms.Button buttonAddTag;
            private System.Windows.Forms.Button buttonRemoveTag;
            /// <summary>
            /// Required designer variable.
            /// </summary>
            private System.ComponentModel.IContainer components = null;

            /// <summary>
            /// Builds the controls before filling the list, since UpdateForm needs listViewTags to
            /// exist.
            /// </summary>
            public EditTagsForm(List<string> tags)
            {
                InitializeComponent();
                UpdateForm(tags);
            }

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            #region Windows Form Designer generated code

            /// <summary>
            /// Required method for Designer support - do not modify
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeComponent()
            {
                this.buttonOK = new System.Windows.Forms.Button();
                this.buttonCancel = new System.Windows.Forms.Button();
                this.listViewTags = new System.Windows.Forms.ListView();
                this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
                this.columnHeaderHash = new System.Windows.Forms.ColumnHeader();
                this.buttonAddTag = new System.Windows.Forms.Button();
                this.buttonRemoveTag = new System.Windows.Forms.Button();
                this.SuspendLayout();
                // 
                // buttonOK
                // 
                this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.buttonOK.Location = new System.Drawing.Point(108, 229);
                this.buttonOK.Name = "buttonOK";
                this.buttonOK.Size = new System.Drawing.Size(75, 23);
                this.buttonOK.TabIndex = 0;
                this.buttonOK.Text = "OK";
                this.buttonOK.UseVisualStyleBackColor = true;
                // 
                // buttonCancel
                // 
                this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.buttonCancel.Location = new System.Drawing.Point(205, 229);
                this.buttonCancel.Name = "buttonCancel";
                this.buttonCancel.Size = new System.Drawing.Size(75, 23);
                this.buttonCancel.TabIndex = 1;
                this.buttonCancel.Text = "Cancel";
                this.buttonCancel.UseVisualStyleBackColor = true;
                // 
                // listViewTags
                // 
                this.listViewTags.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderHash});
                this.listViewTags.GridLines = true;
                this.listViewTags.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
                this.listViewTags.HideSelection = false;
                this.listViewTags.LabelEdit = true;
                this.listViewTags.Location = new System.Drawing.Point(12, 12);
                this.listViewTags.Name = "listViewTags";
                this.listViewTags.Size = new System.Drawing.Size(268, 175);
                this.listViewTags.TabIndex = 2;
                this.listViewTags.UseCompatibleStateImageBehavior = false;
                this.listViewTags.View = System.Windows.Forms.View.Details;
                this.listViewTags.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewTags_AfterLabelEdit);
                // 
                // columnHeaderName
                // 
                this.columnHeaderName.Text = "Tag";
                this.columnHeaderName.Width = 150;
                // 
                // columnHeaderHash
                // 
                this.columnHeaderHash.Text = "Hash";
                this.columnHeaderHash.Width = 100;
                // 
                // buttonAddTag
                // 
                this.buttonAddTag.Location = new System.Drawing.Point(12, 193);
                this.buttonAddTag.Name = "buttonAddTag";
                this.buttonAddTag.Size = new System.Drawing.Size(36, 23);
                this.buttonAddTag.TabIndex = 3;
                this.buttonAddTag.Text = "+";
                this.buttonAddTag.UseVisualStyleBackColor = true;
                this.buttonAddTag.Click += new System.EventHandler(this.buttonAddTag_Click);
                // 
                // buttonRemoveTag
                // 
                this.buttonRemoveTag.Location = new System.Drawing.Point(54, 193);
                this.buttonRemoveTag.Name = "buttonRemoveTag";
                this.buttonRemoveTag.Size = new System.Drawing.Size(36, 23);
                this.buttonRemoveTag.TabIndex = 4;
                this.buttonRemoveTag.Text = "-";
                this.buttonRemoveTag.UseVisualStyleBackColor = true;
                this.buttonRemoveTag.Click += new System.EventHandler(this.buttonRemoveTag_Click);
                // 
                // EditTagsForm
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(294, 264);
                this.Controls.Add(this.buttonRemoveTag);
                this.Controls.Add(this.buttonAddTag);
                this.Controls.Add(this.listViewTags);
                this.Controls.Add(this.buttonCancel);
                this.Controls.Add(this.buttonOK);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.Name = "EditTagsForm";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Edit Tags";
                this.ResumeLayout(false);

            }

            #endregion

            /// <summary>
            /// The tag goes in the first column and its hash, rendered with ToString, in the second
            /// subitem.
            /// </summary>
            void AddTag(string tag)
            {
                ListViewItem item = new ListViewItem();
                item.Text = tag;
                item.SubItems.Add(Util.HashString(tag).ToString());
                listViewTags.Items.Add(item);
            }

            void UpdateForm(List<string> tags)
            {
                // Cleared first so the list holds exactly the given tags; duplicates are kept.
                listViewTags.Items.Clear();
                foreach (string tag in tags)
                {
                    AddTag(tag);
                }
            }

            private void buttonAddTag_Click(object sender, EventArgs e)
            {
                // New rows start with this placeholder text and can be renamed in place because
                // LabelEdit is on.
                AddTag("New Tag");
            }

            private void buttonRemoveTag_Click(object sender, EventArgs e)
            {
                if (listViewTags.SelectedItems.Count > 0)
                {
                    foreach (ListViewItem item in listViewTags.SelectedItems)
                    {
                        listViewTags.Items.Remove(item);
                    }
                }
            }

            /// <summary>
            /// e.Label is null when the edit was cancelled or left unchanged, so the current text
            /// is hashed instead. Subitems past the first are removed before the new hash is
            /// appended, keeping each row at exactly two columns.
            /// </summary>
            private void listViewTags_AfterLabelEdit(object sender, LabelEditEventArgs e)
            {
                ListViewItem item = listViewTags.Items[e.Item];
                string text = e.Label != null ? e.Label : item.Text;
                while (item.SubItems.Count > 1) item.SubItems.RemoveAt(1);
                item.SubItems.Add(Util.HashString(text).ToString());
            }

            /// <summary>
            /// Builds a new list on each read; duplicate and placeholder names are returned as they
            /// are.
            /// </summary>
            public List<string> Tags
            {
                get
                {
                    List<string> tags = new List<string>();
                    foreach (ListViewItem item in listViewTags.Items)
                    {
                        tags.Add(item.Text);
                    }

                    return tags;
                }
            }
        }
    }
}
