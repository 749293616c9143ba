using System;

namespace WidgetInterface {
    // A message for the user, as opposed to a fault: the widget's host shows it as it is.
    public class UserException : Exception {
        /// <summary>
        /// Only the message is carried; no inner exception is kept.
        /// </summary>
        public UserException(string message) : base(message) {
        }
    }
}
