/*
 * Runs a boss's shared UI and damage rules. Start builds the column of hearts and fills health,
 * Update scales the health bar, and Damage and HurtPlayer report a win or a loss by setting flags
 * on BossFight.instance, which BossFight reads in its own Update. Attack and Beat are empty
 * virtual hooks that BossFight calls on each detected beat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Boss : MonoBehaviour
{
    #region Variables

        [Header("Boss Variables")]
        public float health;
        public float maxHealth = 100f;
        public GameObject healthBar;

        [Header("Hearts Variables")]
        public Transform canvas;
        public GameObject heart;
        public Sprite life;
        public Sprite hurt;
        private List<GameObject> hearts;
        public int lives = 5;

        public float heartDis = 48f;
        /// <summary>
        /// Anchored position of the first heart from the canvas's top-left corner. Each further
        /// heart sits heartDis lower, so with the defaults heart 2 lands at (28, -124).
        /// </summary>
        private Vector2 heartPos = new Vector2(28f, -28f);
    #endregion

    #region Main Functions
        // Start is called before the first frame update
        public virtual void Start()
        {
            health = maxHealth;

            hearts = new List<GameObject>();
            for(int i = 0; i < lives; i ++)
            {
                GameObject newObj = Instantiate(heart, canvas);
                newObj.GetComponent<RectTransform>().anchorMin = new Vector2(0,1);
                newObj.GetComponent<RectTransform>().anchorMax = new Vector2(0,1);
                newObj.GetComponent<RectTransform>().anchoredPosition = heartPos + new Vector2(0, -i * heartDis);
                newObj.transform.localScale = new Vector3(1, 1, 1);
                newObj.GetComponent<Image>().sprite = life;
                hearts.Add(newObj);
            }

            if(InfoController.instance)
            {
                // Snapshots the leaderboard rank and accumulated score as they stand when the
                // fight starts.
                InfoController.instance.rankHolder = InfoController.instance.leaderboard.rank;
                InfoController.instance.scoreHolder = InfoController.instance.leaderboard.accumulativeScore;
            }
        }

        // Update is called once per frame
        public virtual void Update()
        {
            // Health 25 of 100 gives an x scale of 0.25. Negative health is clamped to 0, so the
            // bar never flips.
            healthBar.transform.localScale = new Vector3(Mathf.Max(health, 0f)/maxHealth, 1 , 1);
        }

        public virtual void Attack()
        {
            return;
        }

        public virtual void Beat()
        {
            return;
        }
    #endregion

    #region Custom Functions
        public virtual void Damage(float damage)
        {
            health -= damage;
            // Damage only raises the flag. Health keeps falling on later hits until BossFight sees
            // won and disables the boss.
            if(health <= 0)
            {
                BossFight.instance.won = true;
            }
        }

        public virtual void HurtPlayer()
        {
            // Nothing after the win turns it into a loss.
            if(BossFight.instance.won)
            {
                return;
            }
            lives -= 1;
            for(int i = 0; i < hearts.Count; i ++)
            {
                // Hearts whose index is below the remaining life count stay full, so going from 5
                // to 4 lives turns only heart index 4 into the hurt sprite.
                hearts[i].GetComponent<Image>().sprite = (i < lives ? life : hurt);
            }
            if(lives <= 0)
            {
                BossFight.instance.failed = true;
            }
            SFXController.instance.PlayHurtSFX();
            BossFight.instance.player.ShakeScreen();
        }
    #endregion
}
