using System;
using Common.Helpers;
using UnityEngine;

namespace VictoryWindow
{
    /// <summary>
    /// The friends panel of the victory window: the level score, the best-score mark and either the
    /// friends' results, the Facebook login offer or the no-connection notice.
    /// </summary>
    public class VictoryFacebookWindow : MonoBehaviour
    {
        /// <summary>
        /// One line of the friends' list.
        /// </summary>
        [Serializable]
        public class PlayerRow
        {
            public GameObject root;
            public TextMesh number;
            public TextMesh name;
            public TextMesh score;
            public Renderer picture;
        }

        /// <summary>
        /// Called each time a Hide has finished moving the window out.
        /// </summary>
        public Action OnCompleteHide;

        [SerializeField]
        private ShowHideObjectSpecial mover;
        [SerializeField]
        private TextMesh labelTotalScore;
        [SerializeField]
        private GameObject bestScoreMark;
        [SerializeField]
        private GameObject contentNotLogged;
        [SerializeField]
        private GameObject contentNoConnection;
        [SerializeField]
        private GameObject contentPlayers;
        [SerializeField]
        private PlayerRow[] rows = new PlayerRow[0];

        private bool isNetConnection = true;
        private bool isInitialized;

        public bool IsBest
        {
            set { bestScoreMark.SetActive(value); }
        }

        /// <summary>
        /// Without a connection Show offers neither the login nor the friends' list.
        /// </summary>
        public bool IsNetConnection
        {
            set { isNetConnection = value; }
        }

        public void SetTotalScore(int score)
        {
            labelTotalScore.text = score.SplitBy1000();
        }

        /// <summary>
        /// Fills the rows in order; rows past the data are switched off. Null data (results not
        /// arrived yet) leaves every row off.
        /// </summary>
        public void Initialize(FacebookPlayerData[] players)
        {
            isInitialized = true;
            for (int i = 0; i < rows.Length; i++)
            {
                PlayerRow row = rows[i];
                bool used = players != null && i < players.Length;
                row.root.SetActive(used);
                if (!used)
                {
                    continue;
                }
                FacebookPlayerData player = players[i];
                row.number.text = player.Number.ToString();
                row.name.text = player.Name;
                row.score.text = player.Score.SplitBy1000();
                if (player.Picture != null)
                {
                    row.picture.material.mainTexture = player.Picture;
                }
            }
        }

        /// <summary>
        /// Picks the content (no connection, friends' list once initialized, otherwise the login
        /// offer) and moves the window in.
        /// </summary>
        public void Show()
        {
            contentNoConnection.SetActive(!isNetConnection);
            contentPlayers.SetActive(isNetConnection && isInitialized);
            contentNotLogged.SetActive(isNetConnection && !isInitialized);
            mover.Show(true);
        }

        public void Hide()
        {
            mover.Finished -= HideComplete;
            mover.Finished += HideComplete;
            mover.Show(false);
        }

        /// <summary>
        /// Removes the login button once a login has started, so that it is not pressed twice.
        /// </summary>
        public void HideContentNotLogged()
        {
            contentNotLogged.SetActive(false);
        }

        public void SetActivePlayersFB(bool active)
        {
            contentPlayers.SetActive(active);
        }

        private void HideComplete()
        {
            mover.Finished -= HideComplete;
            if (OnCompleteHide != null)
            {
                OnCompleteHide();
            }
        }
    }
}
