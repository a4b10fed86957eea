/*
 * Static alert entry points in four overloads. They range from message only, to title and message,
 * to two labelled actions with a callback that receives a ModalAlertResult. The last one also
 * chooses whether the alert is modal and how the text is aligned.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway {
    internal class ModalAlert {
        /// <summary>
        /// MainAction is 0 and SecondaryAction 1, since the enum is int-backed with default
        /// numbering.
        /// </summary>
        public enum ModalAlertResult : int {
            MainAction,
            SecondaryAction,
        }

        public static void Show(string messageText, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center) {
        }

        public static void Show(string titleText, string messageText) {
        }

        public static void Show(string titleText, string messageText, string mainActionText, string secondaryActionText, Action<ModalAlertResult> completed) {
        }

        public static void Show(string titleText, string messageText, string mainActionText, string secondaryActionText, bool asModal, Action<ModalAlertResult> completed,
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center) {
        }
    }
}
