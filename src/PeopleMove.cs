/*
 * Walks a character between fixed local positions with DOTween. Move goes from the starting spot
 * to firstPosition and then to secondPosition. GoHome always passes back through firstPosition;
 * with true it returns to the start and switches the object off, and with false it goes on to
 * secondPosition. Every walk ends by playing the Animator state idel_01.
 */
using UnityEngine;
using DG.Tweening;
public class PeopleMove : MonoBehaviour
{
    public Vector3 firstPosition;
    public Vector3 secondPosition;
    public Vector3 orgionposition;
    public int time1;
    public int time2;
    void Start()
    {
        // The start position is recorded once, before any walk, so GoHome(true) can return the
        // object to where the scene placed it.
        orgionposition = gameObject.transform.localPosition;
    }

    public void Move()
    {
        //前往地点1
        gameObject.transform.DOLocalMove(firstPosition, time1).OnComplete(delegate ()
        {

            //前往地点2
            transform.DOLocalMove(secondPosition, time2).OnComplete(delegate ()
            {
                gameObject.GetComponent<Animator>().Play("idel_01");
            });

        });
    }

    //复原
    public void GoHome(bool isAppear)
    {
        Quaternion rotationAgain = Quaternion.Euler(new Vector3(0, 0, 0));
        // Both branches first zero the rotation. With true, the legs take time2 and then time1,
        // which is Move's timing run in reverse.
        if (isAppear)
        {

            gameObject.transform.localRotation = rotationAgain;
            gameObject.transform.DOLocalMove(firstPosition, time2).OnComplete(delegate ()
            {
                gameObject.transform.DOLocalMove(orgionposition, time1).OnComplete(delegate ()
                {
                    gameObject.GetComponent<Animator>().Play("idel_01");
                    IsAppear(gameObject, isAppear);
                });
            });
        }
        if (!isAppear)
        {
            gameObject.transform.localRotation = rotationAgain;
            gameObject.transform.DOLocalMove(firstPosition, time2).OnComplete(delegate ()
            {
                //前往地点2
                gameObject.transform.DOLocalMove(secondPosition, time1).OnComplete(delegate ()
                {
                    gameObject.GetComponent<Animator>().Play("idel_01");
                    IsAppear(gameObject, isAppear);
                });
            });
        }
    }
  
    void  IsAppear(GameObject game,bool isAppear)
    {
        if (isAppear)
        {
            game.SetActive(false);
        }
    }

    void Update()
    {
      
    }
}
