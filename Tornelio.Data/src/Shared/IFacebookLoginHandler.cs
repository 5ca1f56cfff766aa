/*
 * Facebook pairing contract: exposes pairing state and token data, logs in reporting success
 * through a callback, and logs out.
 */
using System;

namespace Tornelio.Shared
{
    public interface IFacebookLoginHandler
    {
        bool HasValidFacebookPairing { get; }
        FacebookLoginData FacebookTokenData { get; }

        void FacebookLogin(Action<bool> onComplete);
        void FacebookLogout();
    }
}
