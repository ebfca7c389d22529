/*
 * P/Invoke bindings to the native 360Lysdk64 payment SDK, plus wrappers that initialise it, shut
 * it down and start a payment order. The structs mirror native layouts with 1-byte packing and
 * fixed-size UTF-16 string buffers, and each carries its byte size in dwSize, filled from
 * Marshal.SizeOf. The wrappers report progress and errors only on the console. LYSDK_Pay returns
 * the response so the caller can read the error number, message or payment QR code.
 */
using System;
using System.Runtime.InteropServices;

namespace welmetix.Utils
{
    class My360Util
    {

        /// <summary>
        /// Pack = 1 and CharSet.Unicode fix the byte layout. ByValTStr SizeConst counts UTF-16
        /// characters, so wszAppId takes 256 bytes, and a longer string is cut to 127 characters
        /// plus a terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct EnvInfo
        {
            /// <summary>
            /// With this packing, EnvInfo is 4 + 256 + 8 = 268 bytes, which is the value LYSDK_Init
            /// puts in dwSize.
            /// </summary>
            public uint dwSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string wszAppId;
            public ulong u64Qid;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct OderRequest
        {
            /// <summary>
            /// Summing the fields, OderRequest is 3380 bytes: 12 bytes of uints, 16 bytes of longs,
            /// 4 bytes for dwAmount, and 3348 bytes of string buffers.
            /// </summary>
            public uint dwSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string wszOrderId;
            public uint dwAmount;
            /// <summary>
            /// A 64-bit Unix time in seconds, as LYSDK_Pay fills it.
            /// </summary>
            public long tOrderCreateTime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string wszUserId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string wszProductId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
            public string wszProductDescription;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string wszAttach;
            /// <summary>
            /// LYSDK_Pay leaves the deduction fields, wszAttach and wszContractNotify at their
            /// defaults.
            /// </summary>
            public uint dwDeductionType;
            public uint dwDeductionAmount;
            public uint dwDeductionPeriod;
            public long tFirstDeductionTime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string wszContractNotify;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct OderResponse2
        {
            /// <summary>
            /// By the same arithmetic, OderResponse2 is 4446 bytes, most of it the 4096-byte
            /// wszQrCode buffer.
            /// </summary>
            public uint dwSize;
            // request
            public uint dwTicket;

            // response
            public uint nErrno;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string wszMsg;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
            public string wszQrCode;
            public uint dwAmount;
            public long tExpireTime;
            public uint dwLive;
            /// <summary>
            /// Holds at most 32 characters after marshaling, because one of the 33 slots is the
            /// terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string wszTraceId;
        }

        // Callback function pointer declaration
        public delegate void SDK360_ORDERRESULT_CALLBACK(uint dwTicket, ref OderResponse2 fpOderResponse);

        /// <summary>
        /// Signature of the status callback passed to SDK360_Pay as a native function pointer.
        /// </summary>
        public delegate void SDK360_PAYSTATUS_CALLBACK(uint dwTicket, int iOderStatus, int iPayChanel);

 
        /// <summary>
        /// Every entry point uses stdcall. SDK360_Init takes EnvInfo by reference, so dwSize must
        /// be set before the call.
        /// </summary>
        [DllImport("360Lysdk64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SDK360_Init(ref EnvInfo pEnvInfo);

        [DllImport("360Lysdk64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SDK360_UnInit();

        /// <summary>
        /// Returns a ticket number, fills the response through the out parameter, and registers the
        /// status callback.
        /// </summary>
        [DllImport("360Lysdk64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SDK360_Pay(ref OderRequest fpOrderRequest, out OderResponse2 fpOrderResponse, SDK360_PAYSTATUS_CALLBACK fnPayStatusCallBack);

        public static void LYSDK_Init()
        {
            EnvInfo envInfo = new EnvInfo
            {
                dwSize = (uint)Marshal.SizeOf(typeof(EnvInfo)),
                wszAppId = "YOUR_APP_ID",
                u64Qid = 0
            };
            // A non-zero return counts as failure but is only written to the console; the method
            // neither throws nor returns the code.
            int ret = SDK360_Init(ref envInfo);
            if (ret != 0)
            {
                Console.WriteLine("SDK Init failed: " + ret);
            }
        }
        public static void LYSDK_UnInit() {

            // The return value of SDK360_UnInit is ignored.
            SDK360_UnInit();
      }
        public static OderResponse2 LYSDK_Pay(string orderId, uint amount, string userId, string productId, string desc)
        {
            // 根据订单传入相关信息
            OderRequest orderRequest = new OderRequest
            {
                dwSize = (uint)Marshal.SizeOf(typeof(OderRequest)),
                wszOrderId = orderId,
                dwAmount = amount,
                tOrderCreateTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                wszUserId = userId,
                wszProductId = productId,
                wszProductDescription = desc
            };

            OderResponse2 orderResponse = new OderResponse2 { dwSize = (uint)Marshal.SizeOf(typeof(OderResponse2)) };

            // Writes each status notification to the console; nothing else here reacts to payment
            // status.
            SDK360_PAYSTATUS_CALLBACK statusCallback = (uint dwTicket, int iOderStatus, int iPayChanel) =>
            {
                Console.WriteLine($"Payment Status: Ticket={dwTicket}, Status={iOderStatus}, Channel={iPayChanel}");
            };

            // The call is synchronous. nErrno 0 in orderResponse means the order was created and
            // wszQrCode holds the payment code; otherwise wszMsg carries the error text.
            uint ticket = SDK360_Pay(ref orderRequest, out orderResponse, statusCallback);
            Console.WriteLine($"Order created with ticket: {ticket}");

            if (orderResponse.nErrno != 0)
            {
                Console.WriteLine($"Order created with ticket: {ticket} return errno: {orderResponse.nErrno}, msg:{orderResponse.wszMsg}");
                

                
            }
            else
            {
                Console.WriteLine("Order created success, qrCode: " + orderResponse.wszQrCode);

                
            }
            // Returned whether or not the order succeeded, so callers must check nErrno.
            return orderResponse;
        }

        }

        
    }
