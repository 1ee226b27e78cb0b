using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Declaration order is the contract: a value's int is the index into faceObjects, and the "Face"
/// message sends that int.
/// </summary>
public enum FaceType {
    Idle,
    Neutral,
    Happy,
    Excited,
    Amused,
    Contempt,
    Sad,
    Angry,
    Scared,
    Confused,
    Recording,
}

public class Face : MonoBehaviour {
    public Transform maxAudio;
    public Transform audioMeter;
    public FaceType faceType;
    float audioThreshold = 100f;
    // the pending read; the next starts once it ends
    Task receiving;

    public GameObject[] faceObjects;
    public void SetFace(FaceType type){
        faceType = type;
    }

    // Start is called before the first frame update
    void Start() {
        for(int i = 0; i < faceObjects.Length; i++){
            faceObjects[i].SetActive(false);
        }
        // The returned task is not awaited, so frames keep running while the connection is made
        // and IsConnected stays false until it succeeds.
        Socket.Connect();
    }

    // Update is called once per frame
    void Update() {
        for(int i = 0; i < faceObjects.Length; i++){
            // Exactly one object is active, the one whose index equals faceType; a face with no
            // matching slot leaves all hidden.
            faceObjects[i].SetActive((int)faceType == i);
        }

        if (Socket.IsConnected && (receiving == null || receiving.IsCompleted)) {
            // Call the ReceiveResponse function and provide a callback to handle the response
            receiving = Socket.ReceiveResponse(response => {
                // if the first of the strips is the word "Face"
                string[] strips = response.Split(' ');
                // A message is either "Face <index>" or, while recording, "<level> <threshold>";
                // any other text during another face is ignored.
                if (strips[0] == "Face") {
                    SetFace((FaceType)int.Parse(strips[1]));
                }else if(faceType == FaceType.Recording){
                    // get two decimal numbers, example: 123.45
                    // The threshold is floored at 1 so the divisions below never divide by zero or
                    // flip sign.
                    audioThreshold = Mathf.Max(1f, float.Parse(strips[1], CultureInfo.InvariantCulture));
                    float audio = float.Parse(strips[0], CultureInfo.InvariantCulture);
                    float maxAudioScale = Mathf.Clamp(audio / audioThreshold, 0.25f, 3f);
                    if (audio > audioThreshold) {
                        // Above the threshold growth is by square root, e.g. level 500 over
                        // threshold 100 gives 2*20/100+1 = 1.4.
                        maxAudioScale = Mathf.Clamp(2f * Mathf.Sqrt(audio - audioThreshold) / audioThreshold + 1, 0.25f, 3f);
                    }

                    // add a smooth to go from current scale to target scale
                    audioMeter.localScale = Vector3.Lerp(audioMeter.localScale, maxAudio.localScale * maxAudioScale, Time.deltaTime*75f);
                }
                
            });
        }

        
        if (Input.GetKeyDown(KeyCode.C)) {
            
            Socket.Connect();
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    
}
