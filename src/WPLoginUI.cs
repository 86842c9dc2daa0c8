/*
 * Runs a login panel that shows one screen at a time (login, logout, register, password reset or
 * password change) and scales its whole root in and out with DOTween while screens are swapped.
 * One frame after Start, InitSystem restores the stored state, subscribes to MBS.WULogin and
 * WPLoginCore events, and opens either the logout or the login screen. Each Do action makes the
 * active screen's CanvasGroup non-interactable and passes the field values to WPLoginCore. The
 * result events make it interactable again and move to the next screen, or a login may load a
 * scene instead. The active screen needs a CanvasGroup, because each of these toggles reads it
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using DG.Tweening;

using WelraNo;
using WelraNo.Extensions;
using WelraNo.WordPress;

using MBS;

public class WPLoginUI : MonoBehaviour {

    public bool loggedIn => WPLoginCore.loggedIn;

    [Header ( "LoggedIn Scene" )]
    [Range ( 0, 2 )]
    public float sceneLoadingDelay = 1;
    public SceneSettings.LoadEnum sceneLoadEnum;
    public string sceneValue;

    [Header ( "Login" )]
    public bool autoLogin;
    public GameObject login_screen;
    public InputField login_username;
    public InputField login_password;
    public Toggle login_remember_me;

    [Header ( "Logout" )]
    public GameObject logout_screen;
    public Text logout_username;

    [Header ( "Register" )]
    public GameObject register_screen;
    public InputField register_username;
    public InputField register_password;
    public InputField register_verify;
    public InputField register_email;

    [Header ( "Password Reset" )]
    public GameObject password_reset_screen;
    public InputField pass_reset_username;
    public InputField pass_reset_email;

    [Header ( "Password Change" )]
    public GameObject password_change_screen;
    public InputField pass_change_old;
    public InputField pass_change_new;
    public InputField pass_change_verify;

    [Header ( "Easing" )]
    public Ease easeIn = Ease.OutQuart;
    public float easeInTime = 0.3f;

    public Ease easeOut = Ease.InQuart;
    public float easeOutTime = 0.3f;

    [Header ( "Sound FXs" )]
    public string showFX = "show";
    public string hideFX = "hide";

    /// <summary>
    /// Show and Hide scale this component's own transform rather than the screen, so the whole
    /// panel grows or shrinks. finished runs when the tween completes, or at once when not
    /// animated.
    /// </summary>
    void Show ( Action finished, bool animated ) {
        if ( animated ) {
            transform.DOScale ( 1, easeInTime ).SetEase ( easeIn ).OnComplete ( () => {
                finished?.Invoke ();
            } );
            SM.PlayFX ( showFX );

        }
        else {
            transform.localScale = Vector3.one;
            finished?.Invoke ();
        }
    }

    void Hide ( Action finished, bool animated ) {
        if ( animated ) {
            transform.DOScale ( 0, easeOutTime ).SetEase ( easeOut ).OnComplete ( () => {
                finished?.Invoke ();
            } );
            SM.PlayFX ( hideFX );
        }
        else {
            transform.localScale = Vector3.zero;
            finished?.Invoke ();
        }
    }

    [HideInInspector]
    public GameObject active_screen;

    /// <summary>
    /// Swaps screens in sequence: hide the panel, deactivate the old screen, activate the new one,
    /// show the panel, then call finished. Example: from login to register with the default times,
    /// the panel shrinks for 0.3 s and grows for 0.3 s, so finished runs after about 0.6 s. Asking
    /// for the screen already shown calls finished at once, and a null screen leaves the panel
    /// hidden with nothing active.
    /// </summary>
    public void DisplayScreen ( GameObject screen, Action finished, bool animated = true ) {
        if ( active_screen == screen ) {
            finished?.Invoke ();
            return;
        }

        if ( active_screen ) {
            Hide ( () => {
                active_screen.SetActive ( false );
                // active_screen changes only after the hide finishes, so anything that runs during
                // the hide still acts on the old screen.
                active_screen = screen;
                if ( active_screen ) {
                    active_screen.SetActive ( true );
                    Show ( () => {
                        finished?.Invoke ();
                    }, animated );
                }
                else {
                    finished?.Invoke ();
                }
            }, animated );
        }
        else {
            if ( screen ) {
                active_screen = screen;
                active_screen.SetActive ( true );
                Show ( () => {
                    finished?.Invoke ();
                }, animated );
            }
            else {
                finished?.Invoke ();
            }
        }
    }

    System.Collections.IEnumerator Start () {
        yield return null;
        InitSystem ();
    }

    /// <summary>
    /// Initializes the system.
    /// </summary>
    void InitSystem () {
        MBS.WUCookie.LoadStoredCookie ();
        // The remembered user name fills the login field only when remember-me is on; the logout
        // label gets it either way.
        login_remember_me.isOn = WPLoginCore.rememberMe;
        if ( WPLoginCore.rememberMe ) login_username.text = WPLoginCore.userName;
        SubscribeEvents ();
        logout_username.text = WPLoginCore.userName;
        // Starting from zero scale makes the first DisplayScreen grow the panel in. Because
        // active_screen is still unset, DisplayScreen takes the branch that only shows.
        transform.localScale = Vector3.zero;
        if ( loggedIn ) {
            DisplayScreen ( logout_screen, null );
        }
        else {
            DisplayScreen ( login_screen, () => {
                // Auto-login runs only after the login screen finishes appearing, and only when a
                // password is held from this run (it is never written to disc).
                if ( autoLogin && !String.IsNullOrEmpty ( WPLoginCore.password ) ) {
                    DoAutoLogin ();
                }
            } );
        }
    }

    void SubscribeEvents () {
        MBS.WULogin.onRegistered += OnRegistered;
        MBS.WULogin.onRegistrationFailed += OnActionFailed;
        MBS.WULogin.onLoggedIn += OnLoggedIn;
        MBS.WULogin.onLoginFailed += OnActionFailed;
        MBS.WULogin.onLoggedOut += OnLoggedOut;
        MBS.WULogin.onLogoutFailed += OnActionFailed;
        MBS.WULogin.onReset += OnReset;
        MBS.WULogin.onResetFailed += OnActionFailed;
        MBS.WULogin.onPasswordChanged += OnPasswordChanged;
        MBS.WULogin.onPasswordChangeFail += OnActionFailed;
        WPLoginCore.OnFailed += OnWPLoginCoreFailed;
    }

    void UnsubscribeEvents () {
        MBS.WULogin.onRegistered -= OnRegistered;
        MBS.WULogin.onRegistrationFailed -= OnActionFailed;
        MBS.WULogin.onLoggedIn -= OnLoggedIn;
        MBS.WULogin.onLoginFailed -= OnActionFailed;
        MBS.WULogin.onLoggedOut -= OnLoggedOut;
        MBS.WULogin.onLogoutFailed -= OnActionFailed;
        MBS.WULogin.onReset -= OnReset;
        MBS.WULogin.onResetFailed -= OnActionFailed;
        MBS.WULogin.onPasswordChanged -= OnPasswordChanged;
        MBS.WULogin.onPasswordChangeFail -= OnActionFailed;
        WPLoginCore.OnFailed -= OnWPLoginCoreFailed;
    }

    void OnDestroy () {
        UnsubscribeEvents ();
    }

    void OnActionFailed ( CMLData error ) {
        // Every failed request, whichever it was, only makes the current screen usable again so
        // the user can retry; the screen itself does not change.
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = true;
    }

    void OnWPLoginCoreFailed () {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = true;
    }

    public void OnRememberMeClicked () {
        WPLoginCore.rememberMe = login_remember_me.isOn;
    }

    /// <summary>
    /// Does nothing when the user is already logged in, so the screen stays interactable.
    /// </summary>
    public void DoAutoLogin () {
        if ( !WPLoginCore.loggedIn ) {
            if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = false;
            WPLoginCore.DoAutoLogin ();
        }
    }

    public void DoLogin () {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = false;
        WPLoginCore.DoLogin ( login_username.text, login_password.text );
    }

    public void DoLogout () {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = false;
        WPLoginCore.DoLogout ();
    }

    public void DoRegistration () {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = false;
        WPLoginCore.DoRegistration ( register_username.text, register_email.text, register_password.text, register_verify.text );
    }

    public void DoPasswordChange () {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = false;
        WPLoginCore.DoPasswordChange ( pass_change_old.text, pass_change_new.text, pass_change_verify.text );
    }

    public void DoPasswordReset () {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = false;
        // The trimmed email is written back to the field, so the field shows the value that was
        // sent.
        pass_reset_email.text = pass_reset_email.text.Trim ();
        WPLoginCore.DoPasswordReset ( pass_reset_username.text, pass_reset_email.text );
    }

    /// <summary>
    /// Clears the password field after a login. With sceneLoadEnum Undefined, the panel stays open
    /// and switches to the logout screen. Otherwise the active screen stays non-interactable, and
    /// sceneLoadingDelay is passed to FireAction together with a scene-load callback.
    /// </summary>
    public virtual void OnLoggedIn ( CML _data ) {
        login_password.text = "";
        logout_username.text = WPLoginCore.wpDisplayUserName;
        if ( sceneLoadEnum == SceneSettings.LoadEnum.Undefined ) {
            if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = true;
            DisplayScreen ( logout_screen, null );
        }
        else {
            this.FireAction ( sceneLoadingDelay, () => {
                SceneSettings.LoadScene ( sceneLoadEnum, sceneValue );
            } );
        }
    }

    public virtual void OnLoggedOut ( CML data ) {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = true;
        DisplayScreen ( login_screen, null );
    }

    public virtual void OnReset ( CML data ) {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = true;
        pass_reset_email.text = pass_reset_username.text = String.Empty;
        DisplayScreen ( login_screen, null );
    }

    public virtual void OnPasswordChanged ( CML data ) {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = true;
        // A successful change empties all three password fields, so they are blank when that
        // screen opens again.
        pass_change_old.text = pass_change_new.text = pass_change_verify.text = String.Empty;
        DisplayScreen ( logout_screen, null );
    }

    /// <summary>
    /// Registration copies the new credentials into the login fields and then shows the logout
    /// screen, as a login does when no scene is set.
    /// </summary>
    public virtual void OnRegistered ( CML data ) {
        if ( active_screen ) active_screen.GetComponent<CanvasGroup> ().interactable = true;
        login_username.text = register_username.text;
        login_password.text = register_password.text;
        DisplayScreen ( logout_screen, null );
    }

    public void OnLoginScreenRegisterClick () {
        DisplayScreen ( register_screen, null );
    }

    public void OnLoginScreenPasswordResetClick () {
        DisplayScreen ( password_reset_screen, null );
    }

    public void OnRegisterScreenCancelClick () {
        DisplayScreen ( login_screen, null );
    }

    public void OnPasswordResetScreenCancelClick () {
        DisplayScreen ( login_screen, null );
    }

    public void OnPasswordChangeCancelClick () {
        DisplayScreen ( login_screen, null );
    }

    /// <summary>
    /// Passing null hides the panel and deactivates the current screen without showing another one.
    /// </summary>
    public void OnLoginScreenOfflineClick () {
        DisplayScreen ( null, null );
    }
}
