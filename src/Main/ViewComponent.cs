/*
 * Provides three Windows Forms pieces for a main screen: a status-strip label that animates while
 * work runs, a tree view that mirrors device, logger and mail-buffer model objects, and a manager
 * that shows a loading dialog while a background function runs. The tree is built by Attach, which
 * subscribes to the model's change events and creates the root nodes. Later changes arrive through
 * handlers that move onto the UI thread with Invoke. Those handlers find nodes by their Name key
 * (DmID, TmID, or DmID plus a suffix), and each node's Tag carries a NodeInfo. Selection changes
 * raise a leave event for the previous node and then a select event for the new one. ViewManager
 * ties its Busy flag to the dialog, a fresh cancellation source and the ViewModeChanged event, and
 * RunAsync sets and resets Busy around a thread-pool task.
 */
using DML2.Enums;
using DML2.Forms;
using DML2.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DML2.Main
{
    /// <summary>
    /// 処理中を示す表示（ステータスバー用）
    /// </summary>
    [ToolStripItemDesignerAvailability
        (ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripStatusBusyBar : ToolStripStatusLabel
    {
        // 表示文字数
        private readonly int len = 7;
        /// <summary>
        /// Created lazily on the first Start, so Stop and Dispose must check it for null.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Index of the hollow square, kept in the range 0 to len-1 by the modulo in timer_Tick,
        /// and not reset by Start or Stop, so the animation resumes where it stopped.
        /// </summary>
        private int counter;

        /// <summary>
        /// タイマー処理
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Builds len filled squares with a hollow one at counter; for example, counter 2 gives
            // ■■□■■■■. One full sweep takes 7 ticks of 200 ms, which is 1.4 seconds.
            string s = "";
            for (int n = 0; n < len; ++n)
            {
                if (n == counter)
                {
                    s += "□";
                }
                else
                {
                    s += "■";
                }
            }
            // After counter 6 the modulo wraps it back to 0, so the hollow square jumps from the
            // right end to the left.
            counter = ((counter + 1) % len);
            Text = s;
        }

        /// <summary>
        /// 表示開始
        /// </summary>
        public void Start()
        {
            // Repeated Start calls reuse the same timer, so the Tick handler is attached only once
            // and the ticks do not double up.
            if (timer == null)
            {
                timer = new System.Windows.Forms.Timer();
                timer.Interval = 200;
                timer.Tick += timer_Tick;
            }
            // A Windows Forms timer raises Tick on the UI thread, so timer_Tick can set Text
            // without Invoke; the first frame appears one interval after Start.
            timer.Enabled = true;
        }
        /// <summary>
        /// 表示終了
        /// </summary>
        public void Stop()
        {
            // Stop before any Start does nothing; otherwise clearing Text hides the bar until the
            // next Start and its first tick.
            if (timer != null)
            {
                timer.Enabled = false;
                Text = "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is released only on the managed-dispose path, before the base label
            // disposes itself.
            if (disposing)
            {
                if (timer != null)
                {
                    timer.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// 端末・ロガー情報のツリービュー（メイン画面用）
    /// </summary>
    public class TreeViewMain : TreeView
    {
        // 情報クラス（DmItemオブジェクト、TmItemオブジェクト、MailBufオブジェクトのいずれかを保持）
        private class NodeInfo
        {
            /// <summary>
            /// Pairs a node's role with its model object; root nodes pass null, and DmRecv,
            /// DmOther, DirFail and DirOther nodes pass a MailBuf.
            /// </summary>
            public NodeInfo(NodeType nodeType, object item)
            {
                NodeType = nodeType;
                Item = item;
            }

            public NodeType NodeType { get; }
            public object Item { get; }

            /// <summary>
            /// These casts return null when Item holds another type or is null; a DmRecv node's
            /// DmItem is null because its Item is a MailBuf, which is why the select and leave code
            /// reads the parent node's info instead.
            /// </summary>
            public DmItem DmItem { get { return Item as DmItem; } }
            public TmItem TmItem { get { return Item as TmItem; } }
            public MailBuf MailBuf { get { return Item as MailBuf; } }
        }

        // ノードがNodeInfo情報を保持しているのでそれを返す
        private NodeInfo GetNodeInfo(TreeNode node)
        {
            // Every node created here gets a NodeInfo Tag. Callers dereference the result without
            // a null check, so any node added to this tree must carry one.
            return node.Tag as NodeInfo;
        }

        /// <summary>
        /// EventHandlerDmItemEventハンドラ用引数クラス
        /// </summary>
        public class DmItemEventArgs : EventArgs
        {
            public DmItemEventArgs(DmItem dmItem)
            {
                DmItem = dmItem;
            }
            public DmItem DmItem { get; }
        }

        /// <summary>
        /// EventHandlerTmItemEventハンドラ用引数クラス
        /// </summary>
        public class TmItemEventArgs : EventArgs
        {
            public TmItemEventArgs(TmItem tmItem)
            {
                TmItem = tmItem;
            }
            public TmItem TmItem { get; }
        }

        /// <summary>
        /// EventHandlerNodeClickイベントハンドラ用引数クラス
        /// </summary>
        public class NodeClickEventArgs : EventArgs
        {
            /// <summary>
            /// X and Y are the mouse position in the tree's client coordinates, taken from the
            /// MouseUp arguments.
            /// </summary>
            public NodeClickEventArgs(int x, int y, MouseButtons b)
            {
                X = x;
                Y = y;
                Button = b;
            }
            public int X { get; }
            public int Y { get; }
            public MouseButtons Button { get; }
        }

        /// <summary>
        /// 端末情報ノード選択イベント
        /// </summary>
        public event EventHandler DmRootSelect;
        /// <summary>
        /// Each On* helper below raises its event through a null-conditional call, so nothing
        /// happens when no handler is attached.
        /// </summary>
        private void OnDmRootSelect()
        {
            DmRootSelect?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 端末情報ノード選択解除イベント
        /// </summary>
        public event EventHandler DmRootLeave;
        private void OnDmRootLeave()
        {
            DmRootLeave?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 端末情報のアイテムノード選択イベント
        /// </summary>
        public event EventHandler<DmItemEventArgs> DmItemSelect;
        private void OnDmItemSelect(DmItem dm)
        {
            DmItemSelect?.Invoke(this, new DmItemEventArgs(dm));
        }
        /// <summary>
        /// 端末情報のアイテムノード選択解除イベント
        /// </summary>
        public event EventHandler<DmItemEventArgs> DmItemLeave;
        private void OnDmItemLeave(DmItem dm)
        {
            DmItemLeave?.Invoke(this, new DmItemEventArgs(dm));
        }
        /// <summary>
        /// 処理済みメールノード選択イベント
        /// </summary>
        public event EventHandler<DmItemEventArgs> DmRecvSelect;
        private void OnDmRecvSelect(DmItem dm)
        {
            DmRecvSelect?.Invoke(this, new DmItemEventArgs(dm));
        }
        /// <summary>
        /// 処理済みメールノード選択解除イベント
        /// </summary>
        public event EventHandler<DmItemEventArgs> DmRecvLeave;
        private void OnDmRecvLeave(DmItem dm)
        {
            DmRecvLeave?.Invoke(this, new DmItemEventArgs(dm));
        }
        /// <summary>
        /// 端末その他メールノード選択イベント
        /// </summary>
        public event EventHandler<DmItemEventArgs> DmOtherSelect;
        private void OnDmOtherSelect(DmItem dm)
        {
            DmOtherSelect?.Invoke(this, new DmItemEventArgs(dm));
        }
        /// <summary>
        /// 端末その他メールノード選択解除イベント
        /// </summary>
        public event EventHandler<DmItemEventArgs> DmOtherLeave;
        private void OnDmOtherLeave(DmItem dm)
        {
            DmOtherLeave?.Invoke(this, new DmItemEventArgs(dm));
        }

        /// <summary>
        /// ロガー情報ノード選択イベント
        /// </summary>
        public event EventHandler TmRootSelect;
        private void OnTmRootSelect()
        {
            TmRootSelect?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// ロガー情報ノード選択解除イベント
        /// </summary>
        public event EventHandler TmRootLeave;
        private void OnTmRootLeave()
        {
            TmRootLeave?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// ロガー情報のアイテムノード選択イベント
        /// </summary>
        public event EventHandler<TmItemEventArgs> TmItemSelect;
        private void OnTmItemSelect(TmItem tm)
        {
            TmItemSelect?.Invoke(this, new TmItemEventArgs(tm));
        }
        /// <summary>
        /// ロガー情報のアイテムノード選択解除イベント
        /// </summary>
        public event EventHandler<TmItemEventArgs> TmItemLeave;
        private void OnTmItemLeave(TmItem tm)
        {
            TmItemLeave?.Invoke(this, new TmItemEventArgs(tm));
        }

        /// <summary>
        /// 認識失敗メールノード選択イベント
        /// </summary>
        public event EventHandler DirFailSelect;
        private void OnDirFailSelect()
        {
            DirFailSelect?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 認識失敗メールノード選択解除イベント
        /// </summary>
        public event EventHandler DirFailLeave;
        private void OnDirFailLeave()
        {
            DirFailLeave?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 端末・ロガー未認識イベント
        /// </summary>
        public event EventHandler DirOtherSelect;
        private void OnDirOtherSelect()
        {
            DirOtherSelect?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 端末・ロガー未認識選択解除イベント
        /// </summary>
        public event EventHandler DirOtherLeave;
        private void OnDirOtherLeave()
        {
            DirOtherLeave?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The node most recently passed to OnNodeSelect, used to send the matching leave event
        /// before the next select.
        /// </summary>
        private TreeNode nodePreSelect;
        /// <summary>One bold font for every mail device node.</summary>
        private Font boldFont;

        /// <summary>
        /// NodeClickイベント
        /// </summary>
        public event EventHandler<NodeClickEventArgs> NodeClick;
        private void OnNodeClick(int x, int y, MouseButtons b)
        {
            NodeClick?.Invoke(this, new NodeClickEventArgs(x, y, b));
        }

        /// <summary>
        /// A right click first moves the selection to the node under the pointer, so NodeClick
        /// handlers see that node as SelectedNode. GetNodeAt returns null over empty space.
        /// NodeClick is raised for every button.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                SelectedNode = GetNodeAt(e.X, e.Y);
            }
            OnNodeClick(e.X, e.Y, e.Button);
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Order matters: leave for the old node, then select for the new one, then remember the
        /// new node, so listeners can tear down the previous view before building the next.
        /// </summary>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (nodePreSelect != null)
            {
                OnNodeLeave(nodePreSelect);
            }
            OnNodeSelect(e.Node);
            nodePreSelect = e.Node;
            base.OnAfterSelect(e);
        }

        // 選択解除
        private void OnNodeLeave(TreeNode node)
        {
            // DmRecv and DmOther nodes hold a MailBuf, so their device comes from the parent
            // DmItem node's info. Node types not listed raise nothing.
            switch (GetNodeInfo(node).NodeType)
            {
                case NodeType.DmRoot:
                    OnDmRootLeave();
                    break;
                case NodeType.TmRoot:
                    OnTmRootLeave();
                    break;
                case NodeType.DmItem:
                    OnDmItemLeave(GetNodeInfo(node).DmItem);
                    break;
                case NodeType.TmItem:
                    OnTmItemLeave(GetNodeInfo(node).TmItem);
                    break;
                case NodeType.DmRecv:
                    OnDmRecvLeave(GetNodeInfo(node.Parent).DmItem);
                    break;
                case NodeType.DmOther:
                    OnDmOtherLeave(GetNodeInfo(node.Parent).DmItem);
                    break;
                case NodeType.DirFail:
                    OnDirFailLeave();
                    break;
                case NodeType.DirOther:
                    OnDirOtherLeave();
                    break;
            }
        }

        // 選択
        private void OnNodeSelect(TreeNode node)
        {
            // Mirrors OnNodeLeave case for case, so every select has a matching leave with the
            // same argument when the selection moves away.
            switch (GetNodeInfo(node).NodeType)
            {
                case NodeType.DmRoot:
                    OnDmRootSelect();
                    break;
                case NodeType.TmRoot:
                    OnTmRootSelect();
                    break;
                case NodeType.DmItem:
                    OnDmItemSelect(GetNodeInfo(node).DmItem);
                    break;
                case NodeType.TmItem:
                    OnTmItemSelect(GetNodeInfo(node).TmItem);
                    break;
                case NodeType.DmRecv:
                    OnDmRecvSelect(GetNodeInfo(node.Parent).DmItem);
                    break;
                case NodeType.DmOther:
                    OnDmOtherSelect(GetNodeInfo(node.Parent).DmItem);
                    break;
                case NodeType.DirFail:
                    OnDirFailSelect();
                    break;
                case NodeType.DirOther:
                    OnDirOtherSelect();
                    break;
            }
        }

        // 端末情報に変更がありノード構築
        private void DmList_ItemAdded(object sender, DmList.DmItemEventArgs e)
        {
            // The model may raise this from a worker thread, so the work is wrapped in one Action
            // and either run directly or marshalled. The device node must be created before its
            // Recv and Other children, because those look their parent up by DmID.
            Action act = new Action(() =>
            {
                e.DmItem.MailBufRecv.NumsChanged += MailBuf_NumsChanged;
                e.DmItem.MailBufOther.NumsChanged += MailBuf_NumsChanged;
                CreateDmItemNode(e.DmItem);
                CreateDmRecvNode(e.DmItem);
                CreateDmOtherNode(e.DmItem);
                ExpandAll();
            });
            // Invoke is synchronous, so the raising thread waits until the tree has been changed.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        // 端末情報に変更がありノード構築
        private void DmList_ItemRemoved(object sender, DmList.DmItemEventArgs e)
        {
            Action act = new Action(() =>
            {
                // Removing the device node also removes its subtree, including its mail nodes and
                // any logger nodes attached under it.
                TreeNode node = GetDmItemNode(e.DmItem.DmID);
                node.Parent.Nodes.Remove(node);
            });
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        // 端末情報に変更がありノード構築
        private void DmList_ItemUpdated(object sender, DmList.DmItemEventArgs e)
        {
            Action act = new Action(() =>
            {
                TreeNode node = GetDmItemNode(e.DmItem.DmID);
                // The label is recomputed through DmItemViewer and assigned only when it differs,
                // which avoids needless repaints.
                string txtNew = new DmItemViewer(e.DmItem).NodeText;
                if (node.Text != txtNew)
                {
                    node.Text = txtNew;
                }
            });
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        // 端末情報に変更がありノード構築
        private void DmList_ItemMoved(object sender, DmList.DmItemEventArgs e)
        {
            Action act = new Action(() =>
            {
                // Remove followed by Add moves the node, with all its children, to the end of the
                // device root's list.
                TreeNode node = GetDmItemNode(e.DmItem.DmID);
                TreeNode parent = node.Parent;
                parent.Nodes.Remove(node);
                parent.Nodes.Add(node);
            });
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        // ロガー情報に変更がありノード構築
        private void TmList_ItemAdded(object sender, TmList.TmItemEventArgs e)
        {
            Action act = new Action(() =>
            {
                // CreateTmItemNode chooses the parent and sorted position from the logger's
                // current ConnectDmID.
                CreateTmItemNode(e.TmItem);
                ExpandAll();
            });
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        // ロガー情報に変更がありノード構築
        private void TmList_ItemRemoved(object sender, TmList.TmItemEventArgs e)
        {
            Action act = new Action(() =>
            {
                // GetTmItemNode searches under every device and then the unattached-logger root,
                // because a logger can sit in either place.
                TreeNode node = GetTmItemNode(e.TmItem.TmID);
                node.Parent.Nodes.Remove(node);
            });
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        // ロガー情報に変更がありノード構築
        private void TmList_ItemUpdated(object sender, TmList.TmItemEventArgs e)
        {
            Action act = new Action(() =>
            {
                TreeNode node = GetTmItemNode(e.TmItem.TmID);
                string txtNew = new TmItemViewer(e.TmItem).NodeText;
                if (node.Text != txtNew)
                {
                    node.Text = txtNew;
                }
            });
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        // ロガー情報に変更がありノード構築
        private void TmList_ItemConnectChanged(object sender, TmList.TmItemEventArgs e)
        {
            Action act = new Action(() =>
            {
                // A connection change can move a logger between a device and the unattached root,
                // so the node is dropped and rebuilt under the parent chosen by the new
                // ConnectDmID. The new node is a different TreeNode object.
                TreeNode node = GetTmItemNode(e.TmItem.TmID);
                node.Parent.Nodes.Remove(node);
                CreateTmItemNode(e.TmItem);
                ExpandAll();
            });
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        // メールバッファ情報に変更がありノード構築
        private void MailBuf_NumsChanged(object sender, MailBuf.NumsChangedEventArgs e)
        {
            // The sender is the MailBuf that changed, and its Type selects the node to relabel.
            // For example, a DmRecv buffer of device "A" reporting 5 sets the node "A_RECV" to
            // show 処理済みメール (5).
            Action act = new Action(() =>
            {
                MailBufType type = (sender as MailBuf).Type;
                string dmID = (sender as MailBuf).DmID;
                int nums = e.Nums;

                switch (type)
                {
                    case MailBufType.DmRecv:
                        UpdateDmRecvNode(dmID, nums);
                        break;
                    case MailBufType.DmOther:
                        UpdateDmOtherNode(dmID, nums);
                        break;
                    case MailBufType.Fail:
                        UpdateDirFailNode(nums);
                        break;
                    case MailBufType.Other:
                        UpdateDirOtherNode(nums);
                        break;
                }
            });
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate () { act(); });
            }
            else
            {
                act();
            }
        }

        /// <summary>
        /// Root nodes are named after their NodeType, so the Get* methods can find them by key
        /// among the top-level nodes.
        /// </summary>
        private TreeNode CreateDmRootNode()
        {
            TreeNode node = new TreeNode()
            {
                Name = NodeType.DmRoot.ToString(),
                Text = "メール端末",
                ImageKey = "FOLDER",
                SelectedImageKey = "FOLDER",
                Tag = new NodeInfo(NodeType.DmRoot, null)
            };
            Nodes.Add(node);
            return node;
        }
        private TreeNode GetDmRootNode()
        {
            // The key indexer returns null when the node does not exist, so CreateDmRootNode must
            // have run first.
            return Nodes[NodeType.DmRoot.ToString()];
        }

        private TreeNode CreateTmRootNode()
        {
            TreeNode node = new TreeNode()
            {
                Name = NodeType.TmRoot.ToString(),
                Text = "未所属ロガー",
                ImageKey = "FOLDER",
                SelectedImageKey = "FOLDER",
                Tag = new NodeInfo(NodeType.TmRoot, null),
            };
            Nodes.Add(node);
            return node;
        }
        private TreeNode GetTmRootNode()
        {
            return Nodes[NodeType.TmRoot.ToString()];
        }

        /// <summary>
        /// The count text is filled by UpdateDirFailNode only after Add, because that method looks
        /// the node up by name in the tree.
        /// </summary>
        private TreeNode CreateDirFailNode(MailBuf mailBufFail)
        {
            TreeNode node = new TreeNode()
            {
                Name = NodeType.DirFail.ToString(),
                ImageKey = "MAIL",
                SelectedImageKey = "MAIL",
                Tag = new NodeInfo(NodeType.DirFail, mailBufFail)
            };
            Nodes.Add(node);
            UpdateDirFailNode(mailBufFail.Nums);
            return node;
        }
        private TreeNode GetDirFailNode()
        {
            return Nodes[NodeType.DirFail.ToString()];
        }
        private void UpdateDirFailNode(int nums)
        {
            GetDirFailNode().Text = string.Format("認識失敗メール ({0})", nums);
        }

        /// <summary>
        /// Same pattern as the failed-mail node, under its own name key and label, with the count
        /// set after the node is added.
        /// </summary>
        private TreeNode CreateDirOtherNode(MailBuf mailBufOther)
        {
            TreeNode node = new TreeNode()
            {
                Name = NodeType.DirOther.ToString(),
                ImageKey = "MAIL",
                SelectedImageKey = "MAIL",
                Tag = new NodeInfo(NodeType.DirOther, mailBufOther)
            };
            Nodes.Add(node);
            UpdateDirOtherNode(mailBufOther.Nums);
            return node;
        }
        private TreeNode GetDirOtherNode()
        {
            return Nodes[NodeType.DirOther.ToString()];
        }
        private void UpdateDirOtherNode(int nums)
        {
            GetDirOtherNode().Text = string.Format("その他メール ({0})", nums);
        }

        /// <summary>
        /// Device nodes are keyed by DmID under the device root. The bold font is built from the
        /// tree's Font on the first device node and then shared, so a later change to the tree's
        /// Font does not reach it.
        /// </summary>
        private TreeNode CreateDmItemNode(DmItem dm)
        {
            TreeNode node = new TreeNode()
            {
                Name = dm.DmID,
                Text = new DmItemViewer(dm).NodeText,
                ImageKey = "DMITEM",
                SelectedImageKey = "DMITEM",
                NodeFont = boldFont ?? (boldFont = new Font(Font, FontStyle.Bold)),
                Tag = new NodeInfo(NodeType.DmItem, dm)
            };
            GetDmRootNode().Nodes.Add(node);
            node.ExpandAll();
            return node;
        }
        private TreeNode GetDmItemNode(string dmID)
        {
            return GetDmRootNode().Nodes[dmID];
        }

        /// <summary>
        /// The suffix keeps the name unique among the device's children, where loggers are keyed by
        /// TmID and the other-mail node by DmID plus "_OTHER". The text is set after Add because
        /// UpdateDmRecvNode finds the node by that name.
        /// </summary>
        private TreeNode CreateDmRecvNode(DmItem dm)
        {
            TreeNode node = new TreeNode()
            {
                Name = dm.DmID + "_RECV",
                ImageKey = "MAIL",
                SelectedImageKey = "MAIL",
                Tag = new NodeInfo(NodeType.DmRecv, dm.MailBufRecv)
            };
            GetDmItemNode(dm.DmID).Nodes.Add(node);
            UpdateDmRecvNode(dm.DmID, dm.MailBufRecv.Nums);
            return node;
        }
        private TreeNode GetDmRecvNode(string dmID)
        {
            return GetDmItemNode(dmID).Nodes[dmID + "_RECV"];
        }
        /// <summary>
        /// Both the device node and its child are found by key, so this works only after
        /// CreateDmItemNode and CreateDmRecvNode have run for that DmID.
        /// </summary>
        private void UpdateDmRecvNode(string dmID, int nums)
        {
            GetDmRecvNode(dmID).Text = string.Format("処理済みメール ({0})", nums);
        }

        private TreeNode CreateDmOtherNode(DmItem dm)
        {
            TreeNode node = new TreeNode()
            {
                Name = dm.DmID + "_OTHER",
                ImageKey = "MAIL",
                SelectedImageKey = "MAIL",
                Tag = new NodeInfo(NodeType.DmOther, dm.MailBufOther)
            };
            GetDmItemNode(dm.DmID).Nodes.Add(node);
            UpdateDmOtherNode(dm.DmID, dm.MailBufOther.Nums);
            return node;
        }
        private TreeNode GetDmOtherNode(string dmID)
        {
            return GetDmItemNode(dmID).Nodes[dmID + "_OTHER"];
        }
        private void UpdateDmOtherNode(string dmID, int nums)
        {
            GetDmOtherNode(dmID).Text = string.Format("その他メール ({0})", nums);
        }

        /// <summary>
        /// Unattached loggers (an empty ConnectDmID) go under the logger root in TmID order;
        /// attached ones go under their device node ordered by TmNumText, comparing only TmItem
        /// siblings.
        /// </summary>
        private TreeNode CreateTmItemNode(TmItem tm)
        {
            TreeNode parent;
            int pos = 0;
            TreeNode node = new TreeNode()
            {
                Name = tm.TmID,
                Text = new TmItemViewer(tm).NodeText,
                ImageKey = "TMITEM",
                SelectedImageKey = "TMITEM",
                Tag = new NodeInfo(NodeType.TmItem, tm)
            };
            if (tm.ConnectDmID == "")
            {
                parent = GetTmRootNode();
                pos = 0;
                // Counts siblings up to the first one whose TmID sorts after the new one. For
                // example, with T1 and T3 present, adding T2 stops at pos 1 and lands between
                // them.
                foreach (TreeNode n in GetTmRootNode().Nodes)
                {
                    if (GetNodeInfo(n).TmItem.TmID.CompareTo(tm.TmID) > 0)
                    {
                        break;
                    }
                    ++pos;
                }
                // When no larger TmID exists, pos equals the child count and the node is appended
                // instead.
                if (pos < parent.Nodes.Count)
                {
                    parent.Nodes.Insert(pos, node);
                }
                else
                {
                    parent.Nodes.Add(node);
                }
            }
            else
            {
                parent = GetDmItemNode(tm.ConnectDmID);
                pos = 0;
                // Only TmItem siblings are compared and counted; the device's mail nodes are
                // skipped.
                foreach (TreeNode n in parent.Nodes)
                {
                    if (GetNodeInfo(n).NodeType == NodeType.TmItem)
                    {
                        TmItem item = GetNodeInfo(n).TmItem;
                        string txt = new TmItemViewer(tm).TmNumText;
                        if (new TmItemViewer(item).TmNumText.CompareTo(txt) > 0)
                        {
                            break;
                        }
                        ++pos;
                    }
                }
                parent.Nodes.Insert(pos, node);
            }
            return node;
        }
        /// <summary>
        /// Returns null when the logger is in neither place.
        /// </summary>
        private TreeNode GetTmItemNode(string tmID)
        {
            foreach (TreeNode dmNode in GetDmRootNode().Nodes)
            {
                if (dmNode.Nodes.ContainsKey(tmID))
                {
                    return dmNode.Nodes[tmID];
                }
            }
            if (GetTmRootNode().Nodes.ContainsKey(tmID))
            {
                return GetTmRootNode().Nodes[tmID];
            }
            return null;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(ImageList imageList)
        {
            // The image keys used above (FOLDER, MAIL, DMITEM, TMITEM) are looked up in this list.
            ImageList = imageList;
        }

        /// <summary>
        /// オブジェクトを受け取り、ロジックや表示を関連付ける
        /// </summary>
        public void Attach(Sys sys)
        {
            // AttachDmList must run before AttachTmList, because attached loggers are placed under
            // device nodes found by DmID. The call order also fixes the top-level order: devices,
            // unattached loggers, failed mail, other mail.
            AttachDmList(sys.DmList);
            AttachTmList(sys.TmList);
            AttachMailBufFail(sys.MailBufFail);
            AttachMailBufOther(sys.MailBufOther);
            ExpandAll();
        }
        private void AttachDmList(DmList dmList)
        {
            // Handlers are attached before the existing items are walked, and each existing
            // device's buffers are subscribed the same way as in DmList_ItemAdded.
            dmList.ItemAdded += DmList_ItemAdded;
            dmList.ItemRemoved += DmList_ItemRemoved;
            dmList.ItemUpdated += DmList_ItemUpdated;
            dmList.ItemMoved += DmList_ItemMoved;
            CreateDmRootNode();      // Root初期表示
            foreach (DmItem dmItem in dmList.GetEnum())
            {
                dmItem.MailBufRecv.NumsChanged += MailBuf_NumsChanged;
                dmItem.MailBufOther.NumsChanged += MailBuf_NumsChanged;
                CreateDmItemNode(dmItem);
                CreateDmRecvNode(dmItem);
                CreateDmOtherNode(dmItem);
            }
        }
        private void AttachTmList(TmList tmList)
        {
            tmList.ItemAdded += TmList_ItemAdded;
            tmList.ItemRemoved += TmList_ItemRemoved;
            tmList.ItemUpdated += TmList_ItemUpdated;
            tmList.ItemConnectChanged += TmList_ItemConnectChanged;
            CreateTmRootNode();      // Root初期表示
            foreach(TmItem tmItem in tmList.GetEnum())
            {
                CreateTmItemNode(tmItem);
            }
        }
        private void AttachMailBufFail(MailBuf mailBufFail)
        {
            mailBufFail.NumsChanged += MailBuf_NumsChanged;
            CreateDirFailNode(mailBufFail);      // Root初期表示
        }
        private void AttachMailBufOther(MailBuf mailBufOther)
        {
            mailBufOther.NumsChanged += MailBuf_NumsChanged;
            CreateDirOtherNode(mailBufOther);      // Root初期表示
        }


        /// <summary>
        /// モードレスフォームからダブルクリック等での選択
        /// </summary>
        public void SelectItem(DmItem dmItem)
        {
            // Setting SelectedNode raises AfterSelect, so the same leave and select events fire as
            // for a mouse click.
            SelectedNode = GetDmItemNode(dmItem.DmID);
        }
        public void SelectItem(TmItem tmItem)
        {
            SelectedNode = GetTmItemNode(tmItem.TmID);
        }

        /// <summary>
        /// 現在の選択が端末ならDmItem、選択されてないかそれ以外ならnull
        /// </summary>
        public DmItem SelectedDmItem
        {
            get
            {
                // Mail child nodes of a device also give null here, even though they belong to a
                // device.
                if (SelectedNode == null)
                {
                    return null;
                }
                
                NodeInfo info = GetNodeInfo(SelectedNode);
                if (info.NodeType != NodeType.DmItem)
                {
                    return null;
                }
                return info.DmItem;
            }
        }
        /// <summary>
        /// 現在の選択がロガーならTmItem、選択されてないかそれ以外ならnull
        /// </summary>
        public TmItem SelectedTmItem
        {
            get
            {
                if (SelectedNode == null)
                {
                    return null;
                }

                NodeInfo info = GetNodeInfo(SelectedNode);
                if (info.NodeType != NodeType.TmItem)
                {
                    return null;
                }
                return info.TmItem;
            }
        }
    }

    /// <summary>
    /// ビューの状態を管理する
    /// </summary>
    public class ViewManager
    {
        /// <summary>
        /// Replaced with a new source each time Busy turns true, so each run has its own token.
        /// </summary>
        private CancellationTokenSource cancelSrc;
        private readonly FormLoading loadingDlg;
        private readonly Form ownerFrm;
        private string loadingMsg;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner">親フォーム</param>
        public ViewManager(Form owner)
        {
            // One dialog is reused across runs and refitted to the owner whenever the owner moves
            // or resizes.
            loadingDlg = new FormLoading();
            ownerFrm = owner;

            ownerFrm.LocationChanged += OwnerForm_LocationChanged;
            ownerFrm.Resize += OwnerForm_Resize;

            loadingDlg.CancelClicked += LoadingDlg_CancelClick;
        }

        /// <summary>
        /// 押してる間実行する処理用
        /// </summary>
        public Task<string> CurrentTask { get; private set; }

        /// <summary>
        /// 押してる間実行する処理
        /// </summary>
        /// <param name="func">実行する処理</param>
        /// <returns>返値</returns>
        public async Task<string> RunAsync(Func<string> func)
        {
            // Setting Busy on the calling thread shows the dialog and raises ViewModeChanged
            // before func starts on the thread pool. The await resumes on the caller's context,
            // where the finally clears Busy.
            Busy = true;
            CurrentTask = Task.Run(func);
            // If the function throws, the await rethrows it to the caller; Busy is still reset,
            // so the dialog is hidden.
            try
            {
                return await CurrentTask;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// loadingDlgをキャンセルした際はtrue
        /// </summary>
        public CancellationToken CancellationToken
        {
            // cancelSrc exists only after Busy has first become true, so read this from within a
            // run; func must check the token itself to stop early.
            get { return cancelSrc.Token; }
        }
        /// <summary>
        /// loadingDlgをキャンセルする
        /// </summary>
        public void Cancel()
        {
            // This only signals the token; it neither stops func nor hides the dialog, which waits
            // for the run to finish.
            cancelSrc.Cancel();
        }

        /// <summary>
        /// loadingDlgの表示メッセージ
        /// </summary>
        public string LoadingMsg
        {
            get { return loadingMsg; }
            set
            {
                loadingMsg = value;
                // The stored value is also pushed to the dialog at once, so the text can change in
                // the middle of a run.
                loadingDlg.SetMsg(value);
            }
        }
        /// <summary>
        /// キャンセルボタンを有効にするかどうか
        /// </summary>
        public bool IsUseCancel
        {
            get { return loadingDlg.IsUseCancel; }
            set { loadingDlg.IsUseCancel = value; }
        }

        private void OwnerForm_LocationChanged(object sender, EventArgs e)
        {
            // Keeps the dialog fitted to the owner as the owner moves.
            loadingDlg.Fit(ownerFrm);
        }

        private void OwnerForm_Resize(object sender, EventArgs e)
        {
            loadingDlg.Fit(ownerFrm);
        }

        private void LoadingDlg_CancelClick(object sender, EventArgs e)
        {
            Cancel();
        }
        private ViewMode viewMode;
        /// <summary>
        /// ビューのモード変更通知
        /// </summary>
        public event EventHandler ViewModeChanged;

        /// <summary>
        /// 現在のモード
        /// </summary>
        public ViewMode CurrentViewMode
        {
            get { return viewMode; }
            set
            {
                // Assigning the same mode is ignored. While busy, the new mode is stored silently,
                // and it is announced when Busy returns to false, because that setter raises
                // ViewModeChanged.
                if (viewMode == value)
                {
                    return;
                }
                viewMode = value;
                if (!Busy)
                {
                    OnViewModeChanged();
                }
            }
        }
        private bool busy;
        /// <summary>
        /// 処理中か否かを設定
        /// </summary>
        public bool Busy
        {
            get
            {
                return busy;
            }
            set
            {
                if (busy == value)
                {
                    return;
                }
                busy = value;
                // Raised on both entering and leaving the busy state, before the dialog is shown
                // or hidden, so listeners can read Busy and enable or disable controls.
                OnViewModeChanged();
                if (busy)
                {
                    // A fresh source means a cancel from an earlier run does not carry into this
                    // one.
                    cancelSrc = new CancellationTokenSource();
                    loadingDlg.Show(ownerFrm);
                    // Update paints the dialog immediately instead of waiting for the message
                    // loop.
                    loadingDlg.Update();
                }
                else
                {
                    loadingDlg.Hide();
                }
            }
        }
        /// <summary>
        /// ビューのモード通知
        /// </summary>
        public void OnViewModeChanged()
        {
            // Public so that callers can force listeners to refresh without changing the mode.
            ViewModeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
