/*
 * Collects the settings for publishing or updating a level pack: the caller passes the current
 * values to the constructor, the user edits them, and on OK the caller reads them back through the
 * Entered properties, which read the controls directly. Key-press handlers cap text lengths and
 * restrict the ID field to digits while typing. The Publish button re-checks everything, because
 * pasted text skips those handlers. The dialog closes with OK only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    public partial class SteamUploadForm : Form
    {
        /// <summary>
        /// Fixed order of the tag checkboxes; GetTags returns the checked tags in this order and
        /// SetTags matches against it.
        /// </summary>
        CheckBox[] TagCheckboxes;

        public bool EnteredPublishExisting { get { return rbPublishExisting.Checked; } }
        public string EnteredExistingId { get { return tbExistingId.Text; } }
        public string EnteredItemTitle { get { return tbItemTitle.Text; } }
        public string EnteredItemDescription { get { return tbItemDescription.Text; } }
        public string EnteredChangeNotes { get { return tbChangeNotes.Text; } }
        public List<string> EnteredTags { get { return GetTags(); } }
        /// <summary>
        /// The index maps to the list order: 0 Public, 1 Friends Only, 2 Private.
        /// </summary>
        public uint EnteredVisibility { get { return (uint)comBoxVisiblity.SelectedIndex; } }

        public SteamUploadForm(bool publishExisting, string existingId, string itemTitle, string itemDescr, List<string> tags, uint visibility = 0)
        {
            InitializeComponent();

            // Must run after InitializeComponent; before it, the checkbox fields are still null.
            TagCheckboxes = new CheckBox[] {    cbTagDark, cbTagBright, cbTagColorful, cbTagEasy, cbTagMedium, cbTagHard,
                                                cbTag6, cbTag7, cbTag8, cbTag9, cbTag10, cbTag11, cbTag12, cbTag13, cbTag14 };

            rbPublishExisting.Checked = publishExisting;
            // Set explicitly because CheckedChanged fires only on a change, so a false start value
            // would never disable the box.
            tbExistingId.Enabled = publishExisting;
            tbExistingId.Text = existingId;
            tbItemTitle.Text = itemTitle;
            tbItemDescription.Text = itemDescr;
            tbChangeNotes.Text = "";

            SetTags(tags);

            // An index above 2 throws ArgumentOutOfRangeException.
            comBoxVisiblity.SelectedIndex = (int)visibility;
        }

        private void rbPublishExisting_CheckedChanged(object sender, EventArgs e)
        {
            tbExistingId.Enabled = rbPublishExisting.Checked;
        }

        private void tbExistingId_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as backspace pass, so the field can still be edited.
            e.Handled = !(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar));
        }

        private void tbItemTitle_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The selection is subtracted because a typed key replaces it. For example, 128 chars
            // with 5 selected gives 123, so the key is accepted.
            e.Handled = !Char.IsControl(e.KeyChar) && tbItemTitle.Text.Length - tbItemTitle.SelectionLength >= 128;
        }

        private void tbItemDescription_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = !Char.IsControl(e.KeyChar) && tbItemDescription.Text.Length - tbItemDescription.SelectionLength >= 8000;
        }

        private void tbChangeNotes_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = !Char.IsControl(e.KeyChar) && tbChangeNotes.Text.Length - tbChangeNotes.SelectionLength >= 2000;
        }

        private void btPublish_Click(object sender, EventArgs e)
        {
            if (tbItemTitle.Text.Length == 0)
            {
                MessageboxHelper.ShowEditorMessage("Please enter a Title", MessageBoxButtons.OK);
            }
            else if (tbItemDescription.Text.Length == 0)
            {
                MessageboxHelper.ShowEditorMessage("Please enter a Description", MessageBoxButtons.OK);
            }
            else
            {
                if (EnteredPublishExisting)
                {
                    try
                    {
                        // Used only as a check: empty or non-digit text throws FormatException,
                        // and a value above ulong's maximum throws OverflowException.
                        ulong id = Convert.ToUInt64(tbExistingId.Text);
                    }
                    catch(Exception ex)
                    {
                        MessageboxHelper.ShowEditorMessage("Invalid item ID: " + ex.Message, MessageBoxButtons.OK);
                        return;
                    }
                }

                // Repeats the typing limits, since pasted text is not filtered by KeyPress.
                if (tbItemTitle.Text.Length > 128)
                {
                    MessageboxHelper.ShowEditorMessage("Title must not be longer than 128 characters", MessageBoxButtons.OK);
                }
                else if (tbItemDescription.Text.Length > 8000)
                {
                    MessageboxHelper.ShowEditorMessage("Description must not be longer than 8000 characters", MessageBoxButtons.OK);
                }
                else if (tbChangeNotes.Text.Length > 2000)
                {
                    MessageboxHelper.ShowEditorMessage("Change Notes must not be longer than 2000 characters", MessageBoxButtons.OK);
                }
                else if (GetTags().Count < 2)
                {
                    MessageboxHelper.ShowEditorMessage("Please select at least two tags", MessageBoxButtons.OK);
                }
                else
                {
                    // The caller reads the Entered properties after the dialog returns OK.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        List<string> GetTags()
        {
            List<string> result = new List<string>();

            foreach (CheckBox cb in TagCheckboxes)
            {
                if (cb.Checked)
                {
                    // Tags are taken from the checkbox text, so a renamed label changes the
                    // published tag.
                    result.Add(cb.Text);
                }
            }

            return result;
        }

        void SetTags(List<string> tags)
        {
            foreach (CheckBox cb in TagCheckboxes)
            {
                // Matching is exact and case-sensitive, and a null list throws here.
                cb.Checked = tags.Contains(cb.Text);
            }
        }
    }
}
