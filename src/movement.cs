/*
 * Runs a ball that rolls forward, can flip to an upper side, and is recoloured at random. Items
 * spawn ahead of it in pairs, one at height 0.6 and one at 4.4. Coloured pickups add or remove
 * score depending on the ball's colour and side, obstacles cost health, and Health pickups restore
 * it. Time.timeScale gates play: Start freezes it at 0, StartGame and Unpause set it to 1, and
 * Update moves the ball only at 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class movement : MonoBehaviour {

    /// <summary>
    /// Recomputed from score on every frame in Update; the initial 10 still sets item lifetimes for
    /// the spawn in Start.
    /// </summary>
    public int speed = 10;
    public GameObject floor;

    public GameObject[] collectibles; 
    public GameObject[] obstacles;
    public GameObject[] healthpoints;

    public GameObject MainMenuPanel;
    public GameObject OptionsPanel;
    public GameObject PausePanel;
    public GameObject GameOverPanel;
    public GameObject HowtoPanel;
    public GameObject CreditsPanel;

    public Material red;
    public Material yellow;
    public Material blue;

    /// <summary>
    /// Vertical distance of a flip. Because flipBall also rolls the ball 180 degrees, the next
    /// self-space translate by this amount moves it back down.
    /// </summary>
    public float yHeight = 4.1f;
    public float hS = 7f;

    public int score;
    public int health = 3;
    public float cspawn;

    /// <summary>
    /// True while the ball is on the lower side; the colour scoring rules invert when it is false.
    /// </summary>
    public bool down = true;
    public bool pause;
    public bool incSpeed;
    /// <summary>
    /// Once ChangeColour has run, exactly one colour flag is set; before that all are false, so
    /// every coloured pickup counts as a mismatch.
    /// </summary>
    public bool redB;
    public bool yellowB;
    public bool blueB;
    public bool stop;
    public bool sideCam;
    public bool mute;

    public Text ScoreText;
    public Text HealthText;
    public Text MuteText;

    public Camera cam1;
    public Camera cam2;

    public AudioSource audiosource;
    public AudioSource MenuMusic;
    public AudioSource GameplayMusic;
    
    public AudioClip gameplaySong;
    public AudioClip menuThemeSong;

    public AudioClip rightCollectSound;
    public AudioClip wrongCollectSound;
    public AudioClip obstacleHitSound;
    public AudioClip healthCollectSound;
    public AudioClip flipSound;
    public AudioClip changeColourSound;

    public void Start () {

        // Freezes scaled time so the ball stays still behind the main menu until StartGame sets
        // the scale to 1.
        Time.timeScale = 0;
        // Roles follow component order (effects, menu music, gameplay music), so at least three
        // AudioSources must exist.
        audiosource = GetComponents<AudioSource>()[0];
        MenuMusic = GetComponents<AudioSource>()[1];
        GameplayMusic = GetComponents<AudioSource>()[2];
        GameplayMusic.Stop();
        MenuMusic.Play();
        Instantiate(floor, new Vector3(0, 0, transform.position.z), Quaternion.identity);

        // The initial spawn needs at least 15 collectibles, 5 obstacles and 3 health prefabs,
        // because each index is used directly.
        for (int i = 0; i < 15; i++)
        {
            SpawnColl(i);
        }
        for (int i = 0; i < 5; i++)
        {
            SpawnObs(i);
        }
        for (int i = 0; i < 3; i++)
        {
            Healthpoints(i);
        }

        InvokeRepeating("ChangeColour", 1.0f, 15f);
                
    }
   	void  Update () {

        if(Input.GetKeyDown(KeyCode.C))
        {
            SwitchCam();
        }
        ScoreText.text = "Score: " + score;
        HealthText.text = "Health: " + health;

        if (Input.GetKeyDown(KeyCode.E))
        {
            IncrementHealth();
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            IncrementScore();
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            ChangeColour();
        }

        // Speed rises by 2 for each full 50 points through integer division: a score of 120 gives
        // 120/50 = 2, so speed 14; a negative score falls back to 10.
        if (score < 0)
        {
            speed = 10;
        }
        else
        {
            speed = 10 + 2 * (score / 50);
        }
        
            var moveHorizontal = Input.GetAxis("Horizontal");
            float x = Input.acceleration.x;
        // Movement needs timeScale 1, so once the pause branch below sets it to 0, the ball stays
        // put until Unpause or StartGame restore it.
        if (!pause && !stop && Time.timeScale == 1)
         {
            // Translate works in local space, so after a flip the x input pushes the other way in
            // world space, while forward z is unchanged.
            transform.Translate(moveHorizontal * Time.deltaTime * hS + x * Time.deltaTime * hS, 0f,
              speed * Time.deltaTime);
            Time.timeScale = 1f;
            PausePanel.gameObject.SetActive(false);
            MenuMusic.Pause();
            GameplayMusic.UnPause();
        }

        if (pause)
        {
            Time.timeScale = 0f;
            PausePanel.gameObject.SetActive(true);
            MenuMusic.UnPause();
            GameplayMusic.Pause();
        }
        
        if (stop)
        {
            GameOver();
            Time.timeScale = 0;
            MenuMusic.UnPause();
            GameplayMusic.Pause();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            flipBall();
        }

        // The toggle happens after this frame's movement, so it takes effect next frame; unpausing
        // goes through Unpause to restore timeScale.
        if (Input.GetKeyDown(KeyCode.Escape))
        { 
            pause = !pause;
            if(!pause)
            {
                Unpause();
            }                     
        }
                        
        // Health starts at 3 and drops by one per obstacle, so the fourth hit without healing
        // reaches -1 and ends the run.
        if (health == -1)
        {
            stop = true;
        }
	}

    /// <summary>
    /// When a Player-tagged object enters, the next floor spawns 100 units ahead of it; pickups
    /// that enter are destroyed and scored.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {           
        if(other.gameObject.CompareTag("Player"))
        {
            Instantiate(floor, new Vector3(0, 0, 100 + other.transform.position.z), Quaternion.identity);
        }       
        if(other.gameObject.CompareTag("Health"))
        {
            IncrementHealth();
            Destroy (other.gameObject);
        }
        // A matching colour on the lower side, or a mismatch while flipped, scores +10; the other
        // two cases cost 5. For example, a red ball on the lower side gains 10 from a red pickup,
        // and after a flip it loses 5.
        if(other.gameObject.CompareTag("RedCol"))
        {
            Destroy (other.gameObject);
            
            if(redB && down)
            {
                IncrementScore();
            }
            if(!redB && down)
            {                
                DecrementScore();
            }
            if(redB && !down)
            {
                DecrementScore();
            }
            if(!redB && !down)
            {
                IncrementScore();
            }                     
        }
        if(other.gameObject.CompareTag("BlueCol"))
        {
            Destroy (other.gameObject);
            if(blueB && down)
            {
                IncrementScore();
            }
            if(!blueB && down)
            {                
                DecrementScore();
            }
            if(blueB && !down)
            {
                DecrementScore();
            }
            if(!blueB && !down)
            {
                IncrementScore();
            }                     
        }
        if(other.gameObject.CompareTag("YellowCol"))
        {
            Destroy (other.gameObject);
            if(yellowB && down)
            {
                IncrementScore();
            }
            if(!yellowB && down)
            {                
                DecrementScore();
            }
            if(yellowB && !down)
            {
                DecrementScore();
            }
            if(!yellowB && !down)
            {
                IncrementScore();
            }                     
        }
        if(other.gameObject.CompareTag("Obstacle"))
        {
            Destroy(other.gameObject);
            DecrementHealth();           
        }
    }

    /// <summary>
    /// Leaving a Player-tagged object destroys it after two seconds and spawns a fresh batch ahead
    /// of the ball's current position.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            Destroy(other.gameObject, 2);

            for (int i = 0; i < 15; i++)
            {
                SpawnColl(i);
            }
            for (int i = 0; i < 5; i++)
            {
                SpawnObs(i);
            }
            for (int i = 0; i < 3; i++)
            {
                Healthpoints(i);
            }           
        }
    }
        /// <summary>
        /// Puts the indexed collectible on the lower row and a random one from a shuffled copy on
        /// the upper row, at z = index*6.5 + 20 ahead of the ball with ±2 jitter, so 15 slots span
        /// about 20 to 111 units ahead.
        /// </summary>
        public void SpawnColl(int collectibleIndex)
    {
        // Shuffling a clone keeps the original array order for the lower row.
        GameObject[] collectibles1 = (GameObject[])collectibles.Clone();
        GameObject c = Instantiate(collectibles[collectibleIndex], new Vector3(Random.Range(-3.5f, 3.5f), 0.6f, collectibleIndex * 6.5f + transform.position.z + 20f + Random.Range(-2f, 2f)), Quaternion.identity);
        reshuffle(collectibles1);
        GameObject c1 = Instantiate(collectibles1[collectibleIndex], new Vector3(Random.Range(-3.5f, 3.5f), 4.4f, collectibleIndex * 6.5f + transform.position.z + 20f + Random.Range(-2f, 2f)), Quaternion.identity);      
        // Lifetime shrinks with speed through integer division: speed 10 or 14 gives 14 seconds,
        // and speed 20 gives 13.
        Destroy(c , 15 - speed/10);
        Destroy(c1 , 15 - speed/10);
    }

    /// <summary>
    /// Obstacles use 20-unit spacing, so five slots cover 20 to 100 units ahead.
    /// </summary>
    public void SpawnObs(int ObsIndex)
    {
        GameObject[] obstacles1 = (GameObject[])obstacles.Clone();
        GameObject o = Instantiate(obstacles[ObsIndex], new Vector3(Random.Range(-3.5f, 3.5f), .6f, ObsIndex * 20f + transform.position.z + 20f + Random.Range(-2f,2f)), Quaternion.identity);
        reshuffle(obstacles1);
        GameObject o1 = Instantiate(obstacles1[ObsIndex], new Vector3(Random.Range(-3.5f, 3.5f), 4.4f, ObsIndex * 20f + transform.position.z + 20f + Random.Range(-2f, 2f)), Quaternion.identity);        
        Destroy (o, 15 - speed/10);
        Destroy (o1, 15 - speed / 10);
    }

    /// <summary>
    /// Health pickups use 32.5-unit spacing, so the three slots land 20, 52.5 and 85 units ahead.
    /// </summary>
    public void Healthpoints(int HealthIndex)
    {
        GameObject[] healthpoints1 = (GameObject[])healthpoints.Clone();
        GameObject h = Instantiate(healthpoints[HealthIndex], new Vector3(Random.Range(-3.5f, 3.5f), .6f, HealthIndex * 32.5f + transform.position.z + 20f + Random.Range(-2f, 2f)), Quaternion.identity);
        reshuffle(healthpoints1);
        GameObject h1 = Instantiate(healthpoints1[HealthIndex], new Vector3(Random.Range(-3.5f, 3.5f), 4.4f, HealthIndex * 32.5f + transform.position.z + 20f + Random.Range(-2f, 2f)), Quaternion.identity);
        Destroy(h, 15 - speed/10);
        Destroy(h1, 15 - speed/10);
    }

    public void IncrementScore()
    {
        score = score + 10;
        audiosource.PlayOneShot(rightCollectSound, 0.3f);
    }
    public void DecrementScore()
    {
        // At a score of 0, a wrong pickup costs nothing and plays no sound.
        if(score != 0)
        {
            score = score - 5;
            audiosource.PlayOneShot(wrongCollectSound, 0.3f);
        }
    }
    public void IncrementHealth()
    {
        // Health is capped at 3; at the cap, the pickup is still destroyed but gives nothing and
        // plays no sound.
        if(health != 3)
        {
            health++;
            audiosource.PlayOneShot(healthCollectSound, 0.3f);
        }
    }
    public void DecrementHealth()
    {
        health--;
        audiosource.PlayOneShot(obstacleHitSound, 0.3f);
    }

    public void ChangeColour()
    {
        // Integer Random.Range excludes the upper bound, so this yields 1, 2 or 3, and the current
        // colour can be picked again.
        int randomColourNumber = Random.Range(1, 4);
        
        if(randomColourNumber == 1)
        {
            Redball();
        }
        if(randomColourNumber == 2)
        {
            Yellowball();
        }
        if(randomColourNumber == 3)
        {
            Blueball();
        }
        audiosource.PlayOneShot(changeColourSound, 0.3f);
    }
    public void Redball()
    {
        GetComponent<Renderer> ().material = red;
        redB = true;
        blueB = false;
        yellowB = false;
    }
    public void Blueball()
    {
        GetComponent<Renderer> ().material = blue;
        redB = false;
        blueB = true;
        yellowB = false;
    }
    public void Yellowball()
    {
        GetComponent<Renderer> ().material = yellow;
        redB = false;
        blueB = false;
        yellowB = true;
    }

    /// <summary>
    /// Restores timeScale; Update's movement branch then hides the pause panel and swaps the music
    /// back.
    /// </summary>
    public void Unpause()
    {
        pause = false;
        Time.timeScale = 1f;
    }

    public void Options()
    {
      MainMenuPanel.gameObject.SetActive(false);
      OptionsPanel.gameObject.SetActive(true);
    }
    public void MainMenu()
    {
        
        MainMenuPanel.gameObject.SetActive(true);
        OptionsPanel.gameObject.SetActive(false);
    }
    public void LoadLevel()
    {
        
        SceneManager.LoadScene("flip");
       
    }
    public void QuitLevel()
    {       
        Application.Quit();
    }
    public void GameOver()
    {
        GameOverPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// In-place Fisher-Yates shuffle: each position swaps with a random index from itself to the
    /// end of the array.
    /// </summary>
    private void reshuffle(GameObject[] x)
    {
        for (int i = 0; i < x.Length; i++)
        {
            GameObject temp = x[i];
            int rand = Random.Range(i, x.Length);
            x[i] = x[rand];
            x[rand] = temp;
        }
    }
    public void StartGame()
    {
        MainMenuPanel.gameObject.SetActive(false);
        Time.timeScale = 1;
        GameplayMusic.Play();
        
    }
    /// <summary>
    /// Sets the global listener volume; the label names what the next press will do.
    /// </summary>
    public void Mute()
    {
        if(!mute)
        {
            AudioListener.volume = 0f;
            MuteText.text = "Unmute";
            mute = !mute;
        }
        else
        {
            AudioListener.volume = 1f;
            MuteText.text = "Mute";
            mute = !mute;
        }
    }
    public void Howto()
    {
        HowtoPanel.gameObject.SetActive(true);
        OptionsPanel.gameObject.SetActive(false); 
    }
    public void Credits()
    {
        CreditsPanel.gameObject.SetActive(true);
        OptionsPanel.gameObject.SetActive(false);
    }
    public void backToOptions()
    {
        CreditsPanel.gameObject.SetActive(false);
        HowtoPanel.gameObject.SetActive(false);
        OptionsPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Toggling down here is what inverts the colour scoring in OnTriggerEnter.
    /// </summary>
    public void flipBall()
    {
        down = !down;
        transform.Translate(0f, yHeight, 0f);
        transform.Rotate(0f, 0f, 180f);
        audiosource.PlayOneShot(flipSound, 0.3f);
    }
    public void SwitchCam()
    {
        sideCam = !sideCam;
        if(sideCam)
        {
            cam1.gameObject.SetActive(false);
            cam2.gameObject.SetActive(true);
        }
        else
        {
            cam1.gameObject.SetActive(true);
            cam2.gameObject.SetActive(false);
        }       
    }
    public void Pause()
    {
      pause=!pause;
      if(!pause)
      {
          Unpause();
      }
    }
}
