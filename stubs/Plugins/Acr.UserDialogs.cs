// Stands in for Acr.UserDialogs: the app only initialises it on the phone (MainActivity).
using System;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public static void Init(Func<object> topActivity)
        {
        }
    }
}
