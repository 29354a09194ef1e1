using System.Net.Sockets;
using System.Threading;
using System.Text;
namespace ShurikenClient {
    /// <summary>
    /// Sends text commands as UTF-8 UDP datagrams to one fixed address and port. No reply is ever
    /// read, so a caller cannot tell whether a command arrived.
    /// </summary>
    internal class MyPointerClient {
        private UdpClient socket;
        private string remoteAddress;
        private int remotePort;
        public MyPointerClient(string address, int port) {
            this.remoteAddress = address;
            this.remotePort = port;
            // The socket is not bound to a peer. The destination is passed on every Send instead.
            this.socket = new UdpClient();
        }
        /// <summary>
        /// A "hello" datagram goes out before each move. The point is sent together with maxX and
        /// maxY, so the coordinates are given against that range.
        /// </summary>
        public void MoveToCursor(int x, int y,int maxX,int maxY) {
            this.SendCommand("MYPOINTER: hello");
            this.SendCommand("MYPOINTER: moveto " + x + " " + y + " " + maxX + " " + maxY);
        }
        /// <summary>
        /// Unlike the overload above, this sends only x and y, with no range.
        /// </summary>
        public void MoveToCursor(int x, int y) {
            this.SendCommand("MYPOINTER: hello");
            this.SendCommand("MYPOINTER: move " + x + " " + y);
        }
        public void Shout() {
            this.SendCommand("MYPOINTER: hello");
            this.SendCommand("MYPOINTER: shout");
        }
        public void MouseRightClick(int x,int y,int maxX,int maxY) {
            this.SendCommand("MYPOINTER: rightclickto " + x + " " + y + " " + maxX + " " + maxY);
        }
        public void MouseRightClick() {            
            this.SendCommand("MYPOINTER: rightclick");
        }
        public void MouseLeftClick(int x,int y,int maxX,int maxY) {
            this.SendCommand("MYPOINTER: leftclickto " + x + " " + y + " " + maxX + " " + maxY);
        }
        public void MouseLeftClick() {
            this.SendCommand("MYPOINTER: leftclick");
        }
        /// <summary>
        /// "dragto" and "dropto" always carry a fixed 0 ahead of the coordinates.
        /// </summary>
        public void DragToCursor(int x, int y, int maxX,int maxY) {
            this.SendCommand("MYPOINTER: dragto 0 " + x + " " + y + " " + maxX + " " + maxY);
        }
        public void DropToCursor(int x, int y, int maxX, int maxY) {
            this.SendCommand("MYPOINTER: dropto 0 " + x + " " + y + " " + maxX + " " + maxY);
        }
        public void ZoominPensoft() {
            this.SendCommand("PENSOFT: enlarge");
        }
        public void ZoomoutPensoft() {
            this.SendCommand("PENSOFT: reduce");
        }
        /// <summary>
        /// Page changes send "bye" first, the counterpart of the "hello" sent before pointer moves.
        /// </summary>
        public void NextPagePensoft() {
            this.SendCommand("MYPOINTER: bye");
            this.SendCommand("PENSOFT: selectnextsheet");
        }
        public void PrevPagePensoft() {
            this.SendCommand("MYPOINTER: bye");
            this.SendCommand("PENSOFT: selectprevsheet");
        }
        public void ImportPensoft() {
            this.SendCommand("PENSOFT: importdata");
        }
        public void PanscrollPensoft(int x,int y) {
            this.SendCommand("PENSOFT: panscroll " + x + " " + y);
        }
        public void FitPensoft() {
            this.SendCommand("PENSOFT: zoom 100");
        }
        public void UndoPensoft() {
            this.SendCommand("PENSOFT: undo");
        }
        public void RedoPensoft() {
            this.SendCommand("PENSOFT: redo");
        }
        public void PrevPagePresen() {
            this.SendCommand("MYPOINTER: bye");
            this.SendCommand("PENSOFT: pstpresheet");
        }
        public void NextPagePresen() {
            this.SendCommand("MYPOINTER: bye");
            this.SendCommand("PENSOFT: pstnextsheet");
        }
        public void MousePresen() {
            this.SendCommand("PENSOFT: pstallowpointer");
        }
        public void PenPresen() {
            this.SendCommand("PENSOFT: pstpen");
        }
        /// <summary>
        /// The parameterless overload sends "pstpen" with no id. This one appends the id after a
        /// space.
        /// </summary>
        public void PenPresen(int id) {
            this.SendCommand("PENSOFT: pstpen " + id);
        }
        public void EraserPresen() {
            this.SendCommand("PENSOFT: psteraser");
        }
        public void ExitPresen() {
            this.SendCommand("PENSOFT: pstendslideshow");
        }
        /// <summary>
        /// Each command runs on its own new thread, so the call returns at once and any send
        /// exception is discarded. Two commands from one method run on separate threads, and
        /// nothing here orders them.
        /// </summary>
        private void SendCommand(string command) {
            Thread thread = new Thread(() => {
                try {
                    var send = Encoding.UTF8.GetBytes(command);
                    this.socket.Send(send, send.Length, this.remoteAddress, this.remotePort);
                } catch {
                } });
            thread.Start();
        }
    }
}
