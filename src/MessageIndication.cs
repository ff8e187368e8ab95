/*
 * Turns one stored message into a display marker tied to a single element of the SFC editor's
 * implementation, or returns null when the message does not belong there. Create is the only way
 * to get an instance. It checks project, object, category and severity, resolves the position to
 * an element id, and then flattens and shortens the text. Precompile records which category family
 * produced the marker, so the controller can later remove one family without touching the other.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
    public class MessageIndication
    {
        public long ItemId { get; private set; }
        public string Text { get; private set; }
        public Severity Severity { get; private set; }
        public bool Precompile { get; private set; }
        public Guid ObjectGuid { get; private set; }
        public IMessage Message { get; private set; }

        private MessageIndication()
        {
        }

        /// <summary>
        /// Returns true for every severity other than FatalError, Error and Warning, so Create
        /// keeps only those three.
        /// </summary>
        private static readonly Predicate<IMessage> _declineMessagePredicate = delegate(IMessage p)
        {
            return p.Severity != Severity.FatalError && p.Severity != Severity.Error && p.Severity != Severity.Warning;
        };

        public static MessageIndication Create(IMessage message, IMessageCategory category, SFCEditor editor)
        {
            // A project handle of -1 is accepted for any project; any other handle must equal the
            // editor's.
            if (message.ProjectHandle != editor.ProjectHandle && message.ProjectHandle != -1)
            {
                return null;
            }

            if (message.ObjectGuid != editor.ObjectGuid)
            {
                return null;
            }

            bool precompile;
            Guid categoryGuid = TypeGuidAttribute.FromObject(category).Guid;

            if (categoryGuid == MessageIndicationController.GUID_COMPILEMESSAGECATEGORY
                || categoryGuid == MessageIndicationController.GUID_STATICANALYSISMESSAGECATEGORY)
            {
                precompile = false;

                if (_declineMessagePredicate.Invoke(message))
                {
                    return null;
                }
            }
            else if (categoryGuid == MessageIndicationController.GUID_PRECOMPILEMESSAGECATEGORY)
            {
                precompile = true;

                if (_declineMessagePredicate.Invoke(message))
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            ISFCImplementationObject implementationObject = editor.GetImplementationObject(false);
            if (implementationObject == null)
            {
                return null;
            }

            long nItemId;
            short sLocalPosition;
            // Only the item id part of the position is used, and the marker is dropped when that
            // element is not in the implementation.
            PositionHelper.SplitPosition(message.Position, out nItemId, out sLocalPosition);

            if (implementationObject.GetElement(nItemId) == null)
            {
                return null;
            }

            MessageIndication messageIndication = new MessageIndication();
            messageIndication.ItemId = nItemId;
            // Line breaks and tabs each become one space, then a single pass turns each pair of
            // spaces into one, so CR LF followed by a tab ends as one space while four spaces only
            // shrink to two.
            messageIndication.Text = message.Text.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ").Replace("\t", " ").Replace("  ", " ");

            // A 100-character text keeps its first 80 characters and gains " [...]", ending 86
            // characters long.
            if (messageIndication.Text.Length > 80)
            {
                messageIndication.Text = messageIndication.Text.Substring(0, 80) + " [...]";
            }

            messageIndication.Severity = message.Severity;
            messageIndication.Precompile = precompile;
            messageIndication.ObjectGuid = message.ObjectGuid;
            messageIndication.Message = message;

            return messageIndication;
        }
    }
}
