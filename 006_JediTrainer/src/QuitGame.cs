/*
 * Button target that forwards a quit request to the scene's GameManager.
 */
using UnityEngine;

namespace JediTrainer
{
    public class QuitGame : MonoBehaviour
    {


        public void OnQuitGame()
        {
            GameObject.FindObjectOfType<GameManager>().QuitGame();
        }
    }
}
