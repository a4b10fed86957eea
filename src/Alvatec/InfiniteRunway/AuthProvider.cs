/*
 * Sign-in sources numbered 0 to 15 in declaration order, with None at 0 as the default.
 */
namespace Alvatec.InfiniteRunway {
    public enum AuthProvider {
        None, Google, Facebook, RenleLix, Apple, SignInWithAppleFromAndroid, AppStoreReceipt, PlayStoreReceipt, Discourse, LegacyUserInfo, GoogleServerToken, SignInWithApple, FacebookServerToken, DBLogin, GooglePlay, GoogleSignIn
    }
}
