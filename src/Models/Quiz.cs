/*
 * Realm-stored record pairing an Id with a quiz answers string.
 */
using Realms;

namespace FCMNotifications.Models
{
    public class Quiz : RealmObject
    {
        [Preserve]
        public string Id { get; set;  }
        [Preserve]
        public string QuestionAnswers { get; set;  }
    }
}
