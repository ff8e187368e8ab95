/*
 * Keeps the markers shown in one SFC editor in step with the environment's message storage and the
 * editor's graphics control. Initialize first turns every stored message into a marker through
 * MessageIndication.Create, then subscribes to storage, graphics and object events, and
 * Uninitialize detaches them. Graphic edits only set a flag, and a shared one-second timer later
 * saves all editors open on the same object, at most once per tick. GetMessageIndications and
 * GetMessageIndication yield nothing while the editor is online or the precompile check option is
 * off.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.OptionStorage;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.SFCEditor
{
    public class MessageIndicationController
    {
        public SFCEditor SFCEditor { get; private set; }
        public List<MessageIndication> MessageIndications { get; private set; }
        /// <summary>
        /// Set only for the duration of the editor saves in OnTimerTick.
        /// </summary>
        public bool DuringUpdateLanguageModel { get; private set; }

        /// <summary>
        /// Set by cell changes and SetUpdateLanguageModelRequired and cleared by the next tick, so
        /// several changes within one second lead to a single save.
        /// </summary>
        private bool _requiresUpdateLanguageModel;
        /// <summary>
        /// Once a save round takes longer than 100 ms this stays true, and nothing in this class
        /// resets it, so later requests are only cleared on each tick.
        /// </summary>
        private bool _updateLanguageModelTakesTooLong;
        /// <summary>
        /// Static, so one Windows Forms timer serves every controller, and each controller adds its
        /// own Tick handler in Initialize; Tick is raised on the UI thread's message loop.
        /// </summary>
        private static Timer s_timer;

        public static readonly Guid GUID_COMPILEMESSAGECATEGORY;
        public static readonly Guid GUID_PRECOMPILEMESSAGECATEGORY;
        public static readonly Guid GUID_STATICANALYSISMESSAGECATEGORY;

        /// <summary>
        /// The timer is created and started once per process with a 1000 ms interval; this class
        /// does not stop it, and controllers only attach and detach handlers.
        /// </summary>
        static MessageIndicationController()
        {
            s_timer = new Timer();
            MessageIndicationController.GUID_COMPILEMESSAGECATEGORY = new Guid("{97F48D64-A2A3-4856-B640-75C046E37EA9}");
            MessageIndicationController.GUID_PRECOMPILEMESSAGECATEGORY = new Guid("{217bc73e-759b-4a3c-bfa1-991c938a6541}");
            MessageIndicationController.GUID_STATICANALYSISMESSAGECATEGORY = new Guid("{220493A1-F49B-4416-9A3F-A545DB707CBE}");
            s_timer.Interval = 1000;
            s_timer.Start();
        }

        public MessageIndicationController(SFCEditor sfceditor)
        {
            if (sfceditor == null)
            {
                throw new ArgumentNullException("sfceditor");
            }

            SFCEditor = sfceditor;
            MessageIndications = new List<MessageIndication>();
        }

        /// <summary>
        /// Stored messages are replayed before MessageAdded is attached, so the list starts with
        /// everything already in storage. CellChanged shares the CellAdded handler because both
        /// only request a later save.
        /// </summary>
        public void Initialize()
        {
            foreach (IMessageCategory messageCategory in APEnvironment.MessageStorage.Categories)
            {
                foreach (IMessage message in APEnvironment.MessageStorage.GetMessages(messageCategory))
                {
                    OnMessageAdded(messageCategory, message);
                }
            }

            APEnvironment.MessageStorage.MessageAdded += new MessageEventHandler(OnMessageAdded);
            APEnvironment.MessageStorage.MessagesCleared += new MessageCategoryEventHandler(OnMessagesCleared);
            APEnvironment.MessageStorage.MessagesRemoved += new EventHandler<MessagesRemovedEventArgs>(OnMessagesRemoved);

            SFCEditor.GfxEdControl.CellAdded += new GfxCellEventHandler(OnGfxEdControlCellAdded);
            SFCEditor.GfxEdControl.CellRemoved += new GfxCellEventHandler(OnGfxEdControlCellRemoved);
            SFCEditor.GfxEdControl.CellChanged += new GfxCellEventHandler(OnGfxEdControlCellAdded);

            s_timer.Tick += new EventHandler(OnTimerTick);
            APEnvironment.ObjectMgr.ObjectModified += new ObjectModifiedEventHandler(OnObjectMgrObjectModified);
        }

        /// <summary>
        /// A change to this editor's object in this project removes the compile and static-analysis
        /// markers (Precompile false); precompile markers stay.
        /// </summary>
        private void OnObjectMgrObjectModified(object sender, ObjectModifiedEventArgs e)
        {
            if ((e.ObjectGuid == SFCEditor.ObjectGuid) && (e.ProjectHandle == SFCEditor.ProjectHandle))
            {
                MessageIndications.RemoveAll(new Predicate<MessageIndication>(delegate(MessageIndication p)
                    { return p.Precompile == false; }));
            }
        }

        private void OnGfxEdControlCellRemoved(object sender, GfxCellEventArgs e)
        {
            _requiresUpdateLanguageModel = true;
        }

        private void OnGfxEdControlCellAdded(object sender, GfxCellEventArgs e)
        {
            _requiresUpdateLanguageModel = true;
        }

        /// <summary>
        /// Detaching works because a new delegate built from the same method and instance compares
        /// equal to the one attached in Initialize.
        /// </summary>
        public void Uninitialize()
        {
            APEnvironment.MessageStorage.MessageAdded -= new MessageEventHandler(OnMessageAdded);
            APEnvironment.MessageStorage.MessagesCleared -= new MessageCategoryEventHandler(OnMessagesCleared);

            SFCEditor.GfxEdControl.CellAdded -= new GfxCellEventHandler(OnGfxEdControlCellAdded);
            SFCEditor.GfxEdControl.CellRemoved -= new GfxCellEventHandler(OnGfxEdControlCellRemoved);
            SFCEditor.GfxEdControl.CellChanged -= new GfxCellEventHandler(OnGfxEdControlCellAdded);

            if (MessageIndicationController.s_timer != null)
            {
                MessageIndicationController.s_timer.Tick -= new EventHandler(OnTimerTick);
            }

            APEnvironment.MessageStorage.MessagesRemoved -= new EventHandler<MessagesRemovedEventArgs>(OnMessagesRemoved);
            APEnvironment.ObjectMgr.ObjectModified -= new ObjectModifiedEventHandler(OnObjectMgrObjectModified);
        }

        private void InvalidateEditorControl()
        {
            SFCEditor.GfxEdControl.Invalidate();
        }

        /// <summary>
        /// An iterator, so the online, option and implementation checks run when enumeration
        /// starts, not at the call. Markers with a negative item id are skipped. Adding or removing
        /// markers while a caller enumerates makes the List enumerator throw.
        /// </summary>
        public IEnumerable<MessageIndication> GetMessageIndications(Predicate<MessageIndication> predicate)
        {
            if (SFCEditor.IsOnline())
            {
                yield break;
            }
            else
            {
                if (!Enabled)
                {
                    yield break;
                }

                if (SFCEditor.GetImplementationObject(false) == null)
                {
                    yield break;
                }

                foreach (MessageIndication messageIndication in MessageIndications)
                {
                    if (messageIndication.ItemId >= 0)
                    {
                        if (predicate.Invoke(messageIndication))
                        {
                            yield return messageIndication;
                        }
                    }
                }
                yield break;
            }
        }

        private bool Enabled
        {
            get
            {
               return (SmartCodingOptionsHelper.EnablePreCompileCheck);
            }
        }

        /// <summary>
        /// Returns the first marker added for the item when several exist; unlike
        /// GetMessageIndications it does not check the implementation object or skip negative ids.
        /// </summary>
        public MessageIndication GetMessageIndication(long nItemId)
        {
            if (SFCEditor.IsOnline() || !Enabled)
            {
                return null;
            }

            foreach (MessageIndication messageIndication in MessageIndications)
            {
                if (messageIndication.ItemId == nItemId)
                {
                    return messageIndication;
                }
            }

            return null;
        }

        /// <summary>
        /// Create returns null for messages that do not belong to this editor, so only accepted
        /// markers are stored and cause a repaint.
        /// </summary>
        private void OnMessageAdded(IMessageCategory category, IMessage message)
        {
            MessageIndication messageIndication = MessageIndication.Create(message, category, SFCEditor);
            if (messageIndication != null)
            {
                MessageIndications.Add(messageIndication);
                InvalidateEditorControl();
            }
        }

        /// <summary>
        /// Only markers of the removed category's family that args.Match accepts are dropped; other
        /// categories are ignored without a repaint.
        /// </summary>
        private void OnMessagesRemoved(object sender, MessagesRemovedEventArgs args)
        {
            Guid guid = TypeGuidAttribute.FromObject(args.Category).Guid;

            if (guid == MessageIndicationController.GUID_PRECOMPILEMESSAGECATEGORY)
            {
                MessageIndications.RemoveAll(delegate(MessageIndication p)
                {
                    return (p.Precompile == true) && args.Match(p.Message);
                });
                InvalidateEditorControl();
                return;
            }
            else if (guid == MessageIndicationController.GUID_COMPILEMESSAGECATEGORY || guid == MessageIndicationController.GUID_STATICANALYSISMESSAGECATEGORY)
            {
                MessageIndications.RemoveAll(delegate(MessageIndication p)
                {
                    return (p.Precompile == false) && args.Match(p.Message);
                });
                InvalidateEditorControl();
            }
        }

        /// <summary>
        /// Clearing either the compile or the static-analysis category removes every non-precompile
        /// marker, including those from the other of the two, because the flag cannot tell them
        /// apart.
        /// </summary>
        private void OnMessagesCleared(IMessageCategory category)
        {
            Guid guid = TypeGuidAttribute.FromObject(category).Guid;

            if (guid == MessageIndicationController.GUID_PRECOMPILEMESSAGECATEGORY)
            {
                MessageIndications.RemoveAll(delegate(MessageIndication p)
                {
                    return p.Precompile == true;
                });
                InvalidateEditorControl();
                return;
            }
            else if (guid == MessageIndicationController.GUID_COMPILEMESSAGECATEGORY || guid == MessageIndicationController.GUID_STATICANALYSISMESSAGECATEGORY)
            {
                MessageIndications.RemoveAll(delegate(MessageIndication p)
                {
                    return p.Precompile == false;
                });
                InvalidateEditorControl();
            }
        }

        /// <summary>
        /// Only requests the save; it happens on the next timer tick.
        /// </summary>
        public void SetUpdateLanguageModelRequired()
        {
            _requiresUpdateLanguageModel = true;
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            if (_requiresUpdateLanguageModel)
            {
                // The flag is cleared before the too-long check, so requests are consumed even
                // after saving has been switched off.
                _requiresUpdateLanguageModel = false;

                if (!_updateLanguageModelTakesTooLong)
                {
                    DuringUpdateLanguageModel = true;
                    long startTicks = DateTime.Now.Ticks;

                    // Every editor open on the same object and project is saved, not only this
                    // one.
                    IEditor[] editors = APEnvironment.Engine.EditorManager.GetEditors(SFCEditor.ProjectHandle, SFCEditor.ObjectGuid);
                    for (int i = 0; i < editors.Length; i++)
                    {
                        APEnvironment.Engine.EditorManager.SaveEditor(editors[i], true);
                    }

                    long endTicks = DateTime.Now.Ticks;
                    DuringUpdateLanguageModel = false;

                    // DateTime ticks are 100 ns, so 1,000,000 ticks is 100 ms; a round lasting 150
                    // ms sets the flag and ends all later saves from this controller.
                    if (endTicks - startTicks > 1000000)
                    {
                        _updateLanguageModelTakesTooLong = true;
                    }
                }
            }
        }
    }
}
