/*
 * Handles main menu buttons: it swaps visibility between the main menu and options panels, loads
 * the scene named flip, or quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class mainmenuscript : MonoBehaviour {

  public GameObject MainMenuPanel;
  public GameObject OptionsPanel;
    
	void  Start () {

        }

       void  Update () {
  }
         
    /// <summary>
    /// After each swap, only one of the two panels is active.
    /// </summary>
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


  }
