using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace SybeZa.Win32DllImport
{
    /// <summary>
    /// Field order matches the Win32 POINT that GetCursorPos fills: X then Y, both 32-bit.
    /// </summary>
    public struct POINT
    {
        public int X;
        public int Y;

        public static implicit operator System.Drawing.Point(POINT point)
        {
            return new System.Drawing.Point(point.X, point.Y);
        }
    }

    public class Press
    {

        #region 枚举
        ///
        //
        /// Enum KEYBOARD_MSG ：键盘消息
        //
        ///
        public enum KEYBOARD_MSG : uint
        {
            /// KEYBOARD_MSG_KEYDOWN ：按下键盘键
            WM_KEYDOWN = 0x0100,

            /// KEYBOARD_MSG_KEYUP ：放开键盘键
            WM_KEYUP = 0x0101
        }

        ///
        //
        /// Enum MVK_MAP_TYPE ：VirtualKey 码转换的类型
        //
        ///
        public enum MVK_MAP_TYPE : uint
        {
            ///
            /// MAPVK_VK_TO_VSC ：VirtualKey 码转 ScanCode
            /// 
            VKEY_TO_SCANCODE = 0,

            ///
            /// MAPVK_VSC_TO_VK ：ScanCode 转 VirtualKey 码
            /// 
            SCANCODE_TO_VKEY = 1,

            ///
            /// MAPVK_VK_TO_CHAR ：VirtualKey 码转 字符
            /// 
            VKEY_TO_CHAR = 2,

            ///
            /// MAPVK_VSC_TO_VK_EX
            /// 
            SCANCODE_TO_LR_VKEY = 3
        }

        ///
        //
        /// Enum WH_KEYBOARD_LPARAM ：对应 WM_KEYDOWN 与 WM_KEYUP 消息的 KEYBOARD_MSG 值的 lParam
        //
        ///
        public enum WH_KEYBOARD_LPARAM : uint
        {
            /// WH_KEYBOARD_LPARAM_KEYDOWN ：按下键盘键时消息的 lParam 值
            KEYDOWN = 0X00000001,

            /// WH_KEYBOARD_LPARAM_KEYUP ：放开键盘键时消息的 lParam 值
            /// 
            /// WH_KEYBOARD_LPARAM_KEYDOWN | 0xC0000000
            KEYUP = WH_KEYBOARD_LPARAM.KEYDOWN | 0xC0000000
        }

        #endregion




        #region 设置鼠标
        //dwFlags可取下列值:
        //MOUSEEVENTF_ABSOLUTE 以绝对值表示移动为指定的坐标.
        //如果未指定该值,坐标就是相对于上次移动的位置.
        //MOUSEEVENTF_MOVE    将鼠标朝某一方向移动.
        //MOUSEEVENTF_LEFTDOWN     将鼠标的左钮设为按下的状态.
        //MOUSEEVENTF_LEFTUP     将鼠标的左钮设为放开的状态.
        //MOUSEEVENTF_RIGHTDOWN     将鼠标的右钮设为按下的状态.
        //MOUSEEVENTF_RIGHTUP     将鼠标的右钮设为放开的状态.
        //MOUSEEVENTF_MIDDLEDOWN     将鼠标的中间钮设为按下的状态.
        //MOUSEEVENTF_MIDDLEUP     将鼠标的中间钮设为放开的状态.
        //对应的常量值
        public static int MOUSEEVENTF_MOVE = 0x0001;
        public static int MOUSEEVENTF_LEFTDOWN = 0x0002;
        public static int MOUSEEVENTF_LEFTUP = 0x0004;
        public static int MOUSEEVENTF_RIGHTDOWN = 0x0008;
        public static int MOUSEEVENTF_RIGHTUP = 0x0010;
        public static int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        public static int MOUSEEVENTF_MIDDLEUP = 0x0040;
        /// <summary>
        /// With MOUSEEVENTF_ABSOLUTE, dx and dy are normalised so that 0 to 65535 spans the primary
        /// screen, rather than being pixels.
        /// </summary>
        public static int MOUSEEVENTF_ABSOLUTE = 0x8000;

        /// <summary>
        /// 模拟鼠标操作
        /// </summary>
        //作用是：模拟鼠标事件。鼠标上只有左、右和中间三个按键，干什么事情都是通过这三个键的按或放完成的，所以，只要将你的操作赋予这三个键，这三个键会去完成你的动作。
        [DllImport("user32.dll", EntryPoint = "mouse_event")]
        public static extern int mouse_event(
            int dwFlags,	//描述鼠标动作的标志位的各种组合。
            int dx,			//指鼠标沿 x 轴的绝对位置或者自从上次鼠标事件以来移动的数量，依赖于 MOUSEEVENTF_ABSOLUTE 的设置。
            int dy,			//指鼠标沿 y 轴的绝对位置或者自从上次鼠标事件以来移动的数量，依赖于 MOUSEEVENTF_ABSOLUTE 的设置。
            int cButtons,	//如果鼠标中键有一个滚轮，dwFlags参数表明滚轮已经移动时 cButtons 参数将指定滚轮移动数量。
            //正值表示滚轮向前转动，远离用户；负值表示滚轮向用户方向转动。一次标准滚动事件是 WHEEL_DELTA的变量，定义为 120。
            int dwExtraInfo	//指定另外与鼠标事件关联的32位值。应用程序使用 GetMessageExtraInfo 函数恢复这个附加信息。
        );

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern void GetCursorPos(out POINT point);
        /// 设置光标的位置，以屏幕坐标为准
        //Note:
        //The cursor position is always specified in screen coordinates
        //and is not affected by the mapping mode of the window that calls 
        //the SetCursorPos
        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        public static extern bool SetCursorPos(int X, int Y);

        ///<summary>
        ///PostMessage函数将一条消息放入（寄送）到与指定窗口创建的线程相联系的消息队列里，不等待线程处理消息就返回
        ///</summary>
        //<param name="hWnd">
        //hWnd：接收消息的窗口的句柄。如果此参数为 HWND＿BROADCAST，则消息将被寄送到系统中所有顶层窗口，包括无效或不可见的非自身拥有的窗口，被覆盖的窗口，和被禁止的窗口。但消息不被寄送到子窗口。 
        //如果此参数为 NULL，则 PostMessage 函数的功能和调用线程的 PostThreadMessage 函数功能相同。
        //</param>
        //<param name="Msg">指定被寄送的消息</param>
        //<param name="wParam">指定附加的消息特定信息</param>
        //<param name="lParam">指定附加的消息特定信息</param>
        //<returns></returns>
        [DllImport("user32.dll")]
        public static extern bool PostMessage(
            IntPtr hWnd,
            uint msg,
            uint wParam,
            uint lParam
        );


        /// 将一个虚拟键码转换成一个扫描码或者字符值，或者将一个扫描码转为虚拟键码
        //    输入uCode和uMapType
        //
        //如果uMapType= MAPVK_VK_TO_VSC
        //返回相对于uCode的扫描码
        //
        //如果uMapType= MAPVK_VSC_TO_VK
        //返回相对于uCode的虚拟键码
        //
        //如果uMapType= MAPVK_VK_TO_CHAR
        //返回相对于uCode的未按Shift时的字符值
        //
        //如果uMapType= MAPVK_VSC_TO_VK_EX
        //返回相对于uCode的虚拟键码，该键码可以区分键盘左右两侧的键
        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        #endregion

        #region
        //SetForegroundWindow函数把创键该窗口的线程放入至前台并且激活窗口。键盘输入指向该窗口。
        /// 设置窗口到前置
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        #region 设置键盘
        /// <summary>
        /// 模拟键盘操作
        /// </summary>
        //keybd_event允许程序模拟一次击键活动。系统使用该函数可在作用于具有输入焦点的窗口的击键流中生成击键。
        [DllImport("USER32.DLL")]
        public static extern void keybd_event(
            byte bVk, 			//必需 一个虚拟键码，虚拟键码范围从1到254。
            byte bScan,			//必需 该键的硬件扫描码。
            int dwFlags,		//必需 所设定的功能开关：
            //KEYEVENTF_EXTENDEDKEY  扩展键
            //KEYEVENTF_KEYUP   设置该值即为：该键被放开
            int dwExtraInfo		//必需  与击键关联的附加的32位值。使用GetMessageExtraInfo函数来获得该附加信息
        );


        /// 模拟一个按键
        /// 每点击一次模拟点击了一次某键
        static void OneKey(IntPtr handle, char letter)
        {
            // The window is brought forward before posting. PostMessage only queues the messages
            // and returns before they are handled.
            SetForegroundWindow(handle);
            const uint WM_KEYDOWN = 0x100;
            const uint WM_KEYUP = 0x0101;
            //键盘按下与弹起对应的键码
            uint code, scanCode, key;
            // The virtual-key code of a letter is its upper case, of a digit the digit itself.
            // Map type VKEY_TO_SCANCODE turns it into a scan code.
            letter = char.ToUpperInvariant(letter);
            code = MapVirtualKey((uint)letter, (uint)MVK_MAP_TYPE.VKEY_TO_SCANCODE);
            // Bits 16–23 of lParam carry the scan code, and bit 0 gives a repeat count of one;
            // wParam carries the virtual-key code.
            scanCode = code << 16;
            key = scanCode | (uint)WH_KEYBOARD_LPARAM.KEYDOWN;
            //点击模拟
            PostMessage(handle, WM_KEYDOWN, (uint)letter, key);
            // 0xC0000000 sets bit 30 (key was down) and bit 31 (being released), as WM_KEYUP
            // expects. These are the same high bits as WH_KEYBOARD_LPARAM.KEYUP.
            PostMessage(handle, WM_KEYUP, (uint)letter, key | 0xC0000000);
        }

        /// 模拟键盘命令输入
        public static void Keys(string command)
        {
            IntPtr handle;
            string attr;
            int balnk;
            char letter;
            //获取Revit应用程序的句柄
            handle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            // MainWindowHandle is IntPtr.Zero when the process has no main window.
            attr = command;
            // One key press is sent per character, with a 10 ms pause after each. An empty command
            // sends nothing.
            for (int i = 0; i <= attr.Length - 1; i++)
            {
                //遍历属性栏里面的每一个字符
                balnk = 10;
                letter = attr[i];
                OneKey(handle, letter);
                //物理按下按键
                System.Threading.Thread.Sleep(balnk);
                //程序睡眠10ms
            }
        }

        /// <summary>
        /// 另一种方式发送键盘Esc按键到Revit窗体
        /// </summary>
        public static void PostEscToRevit()
        {
            IWin32Window thisWnd = SybeZa.Command.GeometryCommon.Geometry.MainWindow;
            if (thisWnd != null)
            {
                // 27 is VK_ESCAPE, and lParam KEYDOWN (1) is a repeat count of one.
                // Only the key-down is posted, and nothing is sent when MainWindow is null.
                PostMessage(thisWnd.Handle, (uint)KEYBOARD_MSG.WM_KEYDOWN, 27, (uint)WH_KEYBOARD_LPARAM.KEYDOWN);
            }
        }
        #endregion


        #region 动作

        /// <summary>
        /// 模拟绝对鼠标移动
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MoveCursorToPoint(int x, int y)
        {
            // x and y are pixels, scaled against the primary screen's size in pixels. Example:
            // x = 960 on a width of 1920 gives 960 * 65536 / 1920 = 32768. x * 65536 and y * 65536
            // are int products, so inputs must stay below 32768.
            double windowWith = Screen.PrimaryScreen.Bounds.Width;
            double windowHeight = Screen.PrimaryScreen.Bounds.Height;

            //绝对值 
            int ax = (int)((x * 65536) / windowWith);
            int ay = (int)((y * 65536) / windowHeight);
            mouse_event(MOUSEEVENTF_ABSOLUTE | MOUSEEVENTF_MOVE, ax, ay, 0, 0);
        }
        #endregion

    }




}
