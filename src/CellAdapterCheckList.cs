/*
 * Backs a list with one row per question, each with one button per label. The constructor resets
 * the static CheckListActivityActivity.quizQuestion to one entry per question with answer 0. The
 * adapter therefore has to exist before any row is drawn, and building a second one wipes the
 * earlier answers. Each row sets its button colours from the stored answer, so a redrawn row shows
 * the choice already made.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using FCMNotifications.Controllers;

namespace FCMNotifications
{
    /// <summary>
    /// The checklist's rows: a question with one button per label. Pressing label k (from 1) of
    /// row n sets the answer of question n to k in CheckListActivityActivity.quizQuestion.
    /// </summary>
    public class CellAdapterCheckList : BaseAdapter
    {
        readonly Activity context;
        readonly string[] buttonLabels;
        readonly string[] questions;

        public CellAdapterCheckList(Activity context, string[] buttonLabels, string[] questions)
        {
            this.context = context;
            this.buttonLabels = buttonLabels;
            this.questions = questions;
            CheckListActivityActivity.quizQuestion.Clear();
            for (int i = 0; i < questions.Length; i++)
            {
                CheckListActivityActivity.quizQuestion.Add(new QuizReaction { QuestionNumber = i, QuestionAnswer = 0 });
            }
        }

        public override int Count
        {
            get { return questions.Length; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return questions[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is ignored and a fresh row is inflated every time, so click handlers
            // never carry over from one position to another.
            var row = context.LayoutInflater.Inflate(Resource.Layout.checklist_row, parent, false);
            row.FindViewById<TextView>(Resource.Id.txtQuestion).Text = questions[position];
            var labels = row.FindViewById<LinearLayout>(Resource.Id.layoutLabels);
            var buttons = new List<Button>();
            for (int k = 1; k <= buttonLabels.Length; k++)
            {
                // Copied on each pass so that each click handler captures its own label number;
                // the for variable k is a single variable shared by every pass.
                int answer = k;
                var button = new Button(context) { Id = Resource.Id.btnLabel, Text = buttonLabels[k - 1] };
                button.Click += delegate
                {
                    CheckListActivityActivity.quizQuestion[position].QuestionAnswer = answer;
                    Mark(buttons, answer);
                };
                buttons.Add(button);
                labels.AddView(button);
            }
            Mark(buttons, CheckListActivityActivity.quizQuestion[position].QuestionAnswer);
            return row;
        }

        /// <summary>
        /// Colours yellow the button whose 1-based index equals answer and all others white, so
        /// answer 0 (unanswered) leaves every button white. Example: answer 2 with three labels
        /// colours only the second button.
        /// </summary>
        static void Mark(List<Button> buttons, int answer)
        {
            for (int k = 1; k <= buttons.Count; k++)
            {
                buttons[k - 1].SetBackgroundColor(k == answer ? Android.Graphics.Color.Yellow : Android.Graphics.Color.White);
            }
        }
    }
}
