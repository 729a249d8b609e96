using Realms;

namespace FCMNotifications.Models
{
    /// <summary>
    /// The day's data as the sign-in sync received it: each class keeps one server answer as JSON
    /// text, read back by the screens.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EventsSaves : RealmObject
    {
        [Realms.Preserve]
        public string JSONSave { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class QuizSave : RealmObject
    {
        [Realms.Preserve]
        public string JSONSave { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class CheckListingSave : RealmObject
    {
        [Realms.Preserve]
        public string JSONSave { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class SaveLabelsEvents : RealmObject
    {
        [Realms.Preserve]
        public string JSONSave { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class DropDownsOptions : RealmObject
    {
        [Realms.Preserve]
        public string JSONSave { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class SaveLabelsQuiz : RealmObject
    {
        [Realms.Preserve]
        public string JSONSave { get; set; }
    }
}
