/*
 * Implements the Binder stub-and-proxy pattern used by AIDL for the service's cross-process
 * interface. On the service side a subclass implements the three abstract methods, and OnTransact
 * unpacks each incoming call by transaction code, checks the interface token, runs the method,
 * then writes a no-exception header followed by the result. On the client side, AsInterface
 * returns the local object when the binder lives in the same process and otherwise wraps it in a
 * Proxy that writes the same token and arguments, sends the transaction and reads the reply.
 */
using System;

namespace com.selbevio.android.api.services
{
    public abstract class ISelbevioServiceStub : global::Android.OS.Binder, global::com.selbevio.android.api.services.ISelbevioService
    {
        /// <summary>
        /// Both sides write or check this token, and it equals the action in the master service's
        /// intent filter.
        /// </summary>
        private const string DESCRIPTOR = "com.selbevio.android.api.services.ISelbevioService";
        /// <summary>
        /// These codes are the contract between Proxy and OnTransact; renumbering one breaks
        /// clients that still send the old number.
        /// </summary>
        private const int TRANSACTION_GetPlaybackToken = 1;
        private const int TRANSACTION_GetUserSubscriptionType = 2;
        private const int TRANSACTION_GetUsername = 3;

        public abstract string GetPlaybackToken(string appKey, string appSecret);

        public abstract int GetUserSubscriptionType();

        public abstract string GetUsername();

        public ISelbevioServiceStub()
        {
            // Registering this object under DESCRIPTOR is what lets QueryLocalInterface in
            // AsInterface find it for in-process callers.
            AttachInterface(this, DESCRIPTOR);
        }

        /// <summary>
        /// Cast an IBinder object into an ISelbevioService interface,
        /// generating a proxy if needed.
        /// </summary>
        public static global::com.selbevio.android.api.services.ISelbevioService AsInterface(global::Android.OS.IBinder obj)
        {
            if (obj == null)
            {
                return null;
            }
            var iin = obj.QueryLocalInterface(DESCRIPTOR);
            var cf = iin as global::com.selbevio.android.api.services.ISelbevioService;
            // A non-null local interface of the right type means caller and service share a
            // process, so calls go direct without parceling.
            if ((iin != null) && (iin is global::com.selbevio.android.api.services.ISelbevioService))
            {
                return cf;
            }
            return new ISelbevioServiceStub.Proxy(obj);
        }

        public global::Android.OS.IBinder AsBinder()
        {
            return this;
        }

        protected override bool OnTransact(int code, global::Android.OS.Parcel data, global::Android.OS.Parcel reply, int flags)
        {
            switch (code)
            {
                // Answers the standard interface query with the descriptor.
                case global::Android.OS.Binder.InterfaceTransaction:
                    {
                        reply.WriteString(DESCRIPTOR);
                        return true;
                    }
                case TRANSACTION_GetPlaybackToken:
                    {
                        // EnforceInterface throws SecurityException when the caller's token
                        // differs from DESCRIPTOR.
                        data.EnforceInterface(DESCRIPTOR);
                        // Arguments are read in the order Proxy.GetPlaybackToken writes them:
                        // appKey, then appSecret.
                        var _arg0 = data.ReadString();
                        var _arg1 = data.ReadString();
                        var _result = GetPlaybackToken(_arg0, _arg1);
                        // The no-exception header must precede the result, because the proxy calls
                        // ReadException before reading the value.
                        reply.WriteNoException();
                        reply.WriteString(_result);
                        return true;
                    }
                case TRANSACTION_GetUserSubscriptionType:
                    {
                        data.EnforceInterface(DESCRIPTOR);
                        var _result = GetUserSubscriptionType();
                        reply.WriteNoException();
                        reply.WriteInt(_result);
                        return true;
                    }
                case TRANSACTION_GetUsername:
                    {
                        data.EnforceInterface(DESCRIPTOR);
                        var _result = GetUsername();
                        reply.WriteNoException();
                        reply.WriteString(_result);
                        return true;
                    }
            }
            // Unknown codes fall back to Binder's default handling.
            return base.OnTransact(code, data, reply, flags);
        }

        /// <summary>
        /// Client-side implementation that forwards each call across the wrapped remote binder.
        /// </summary>
        private class Proxy : Java.Lang.Object, global::com.selbevio.android.api.services.ISelbevioService
        {
            private global::Android.OS.IBinder mRemote;
            
            public Proxy(global::Android.OS.IBinder remote)
            {
                mRemote = remote;
            }

            public global::Android.OS.IBinder AsBinder()
            {
                return mRemote;
            }

            public string InterfaceDescriptor
            {
                get
                {
                    return DESCRIPTOR;
                }
            }

            public string GetPlaybackToken(string appKey, string appSecret)
            {
                // Parcels come from a pool and are recycled in finally, even when Transact or
                // ReadException throws.
                var _data = global::Android.OS.Parcel.Obtain();
                var _reply = global::Android.OS.Parcel.Obtain();
                try
                {
                    _data.WriteInterfaceToken(DESCRIPTOR);
                    _data.WriteString(appKey);
                    _data.WriteString(appSecret);
                    // Flags 0 makes a synchronous call that blocks until the service replies.
                    mRemote.Transact(TRANSACTION_GetPlaybackToken, _data, _reply, 0);
                    // Rethrows any exception the service wrote into the reply before the result is
                    // read.
                    _reply.ReadException();
                    return _reply.ReadString();
                }
                finally
                {
                    _reply.Recycle();
                    _data.Recycle();
                }
            }

            public int GetUserSubscriptionType()
            {
                var _data = global::Android.OS.Parcel.Obtain();
                var _reply = global::Android.OS.Parcel.Obtain();
                try
                {
                    _data.WriteInterfaceToken(DESCRIPTOR);
                    mRemote.Transact(TRANSACTION_GetUserSubscriptionType, _data, _reply, 0);
                    _reply.ReadException();
                    return _reply.ReadInt();
                }
                finally
                {
                    _reply.Recycle();
                    _data.Recycle();
                }
            }

            public string GetUsername()
            {
                var _data = global::Android.OS.Parcel.Obtain();
                var _reply = global::Android.OS.Parcel.Obtain();
                try
                {
                    _data.WriteInterfaceToken(DESCRIPTOR);
                    mRemote.Transact(TRANSACTION_GetUsername, _data, _reply, 0);
                    _reply.ReadException();
                    return _reply.ReadString();
                }
                finally
                {
                    _reply.Recycle();
                    _data.Recycle();
                }
            }
        }
    }
}
