/*
 * Draws the Facebook profile page of the victory panel. When logged in, it shows the user's
 * picture, name and a normal label material. Otherwise it shows a default picture, a not-logged-in
 * message and a grayscale label. While enabled, it redraws on each login and logout event, and
 * OnEnable also draws once immediately. The state drawn comes from FB.IsLoggedIn at the moment of
 * drawing. The handlers for inviting friends and logging in act only in the matching login state.
 */
using Social;
using UnityEngine;

namespace VictoryWindow
{
    class FBBookPage : MonoBehaviour
    {
        private const EText FB_NOT_LOGGED_IN = EText.FBNotLogged;
        private const EText FB_INVITE_FRIENDS = EText.FBInviteFriends;

        [SerializeField] private PageElementMesh avatarMesh;
        [SerializeField] private TextMeshFormatter message;
        // Обложка на профиль если не залогинен в FB
        [SerializeField] private Texture defaultTexture;
        [SerializeField] private Material normalLabelMaterial;
        [SerializeField] private Material grayScaleMaterial;

        [SerializeField] private Renderer labelRenderer;

        private void OnEnable()
        {
            // Drawn before subscribing, so the page is right on enable even if no login event
            // follows.
            Init(FB.IsLoggedIn);
            SocialConnection.OnFacebookLoggedIn += OnLogin;
            SocialConnection.OnFacebookLoggedOut += OnLogout;            
        }

        private void OnDisable()
        {
            // Unsubscribing keeps the static events from calling into a disabled page.
            SocialConnection.OnFacebookLoggedIn -= OnLogin;
            SocialConnection.OnFacebookLoggedOut -= OnLogout;
        }

        private void OnLogin()
        {
            Init(true);
        }

        private void OnLogout()
        {
            Init(false);
        }

        private void Init(bool isLogged)
        {
            
            if (FB.IsLoggedIn)
            {
                SwitchToLoginState();
            }
            else
            {
                SwitchToNotLoginState();
            }
        }

        private void SwitchToLoginState()
        {
            // Avatars with a renderer get the texture on their material; otherwise it is set on
            // the mesh element itself.
            if (avatarMesh.renderer)
            {
                // renderer.material gives this renderer its own material instance, so objects
                // sharing the original material are unaffected.
                Material material = avatarMesh.renderer.material;
                material.mainTexture = SocialConnection.Picture;
            }
            else
            {
                avatarMesh.texture = SocialConnection.Picture;
                // Marks the element as having content; the not-logged-in branch leaves this flag
                // as it is.
                avatarMesh.isEmpty = false;
            }

            labelRenderer.material = normalLabelMaterial;
            // Here message may be null; both branches check it before use.
            if (message != null)
            {
                message.SetText(SocialConnection.Name);
            }
        }

        private void SwitchToNotLoginState()
        {
            if (avatarMesh.renderer)
            {
                Material material = avatarMesh.renderer.material;
                material.mainTexture = defaultTexture;
            }
            else
            {
                avatarMesh.texture = defaultTexture;
            }

            // The grayscale material marks the label as inactive while logged out.
            labelRenderer.material = grayScaleMaterial;
            if (message != null)
            {
                message.SetText(Text.Get(EText.FBNotLogged));
            }
        }

        private void InviteFrield()
        {
            if (FB.IsLoggedIn)
            {
                Debug.Log("Invite friend");
                SocialConnection.InviteFriends();
                // Records in persistent data that an invite was sent.
                Persistence.IsFriendInvited = true;
            }
        }

        private void FbLogin()
        {
            if (!FB.IsLoggedIn)
            {
                // Starts login only when not already logged in.
                SocialServerManager.LoginFacebook();
            }
        }

        private void OnSocialConnectionOnOnLogin(bool x)
        {
            // Redraws only on a successful result; a false result leaves the page unchanged.
            if (x)
            {
                SwitchToLoginState();
            }
        }
    }
}
