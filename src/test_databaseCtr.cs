/*
 * Test screen for the Firebase Realtime Database. Start wires the buttons, initialises Firebase,
 * and writes "55" to Leaders/vl. Save writes the input field's text to the same node. Load only
 * copies the input text to the score label and reads nothing from the database. A listener on
 * Leaders, ordered by score, prints every child value each time the data changes.
 */
using System.Collections.Generic;
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using UnityEngine;
using UnityEngine.UI;

public class test_databaseCtr : MonoBehaviour {
    [SerializeField]
    GameObject ip_data, tx_score, bt_save, bt_load;
    DatabaseReference reference;

    private void Start()
    {
        bt_save.GetComponent<Button>().onClick.AddListener(() => {
            writeNewUser("vl", ip_data.GetComponent<InputField>().text);
        });
        bt_load.GetComponent<Button>().onClick.AddListener(() => {
            load();
        });
        // This sets reference, so it must run before the writeNewUser call below.
        InitializeFirebase();
        writeNewUser("vl", "55");
    }
    protected virtual void InitializeFirebase()
    {
        var app = FirebaseApp.DefaultInstance;
        app.SetEditorDatabaseUrl("https://game-database.example/");
        reference = FirebaseDatabase.DefaultInstance.RootReference;

        StartListener();
    }
    protected void StartListener()
    {
        FirebaseDatabase.DefaultInstance
            .GetReference("Leaders")
            .OrderByChild("score")
            .ValueChanged += (object sender2, ValueChangedEventArgs e2) => {
            if (e2.DatabaseError != null)
            {
                print(e2.DatabaseError.Message);
                return;
            }
            if(e2.Snapshot != null && e2.Snapshot.ChildrenCount > 0)
            {
                print(e2.Snapshot.ChildrenCount);
                // A node with children arrives as a dictionary keyed by child key, such as "vl".
                var snapshotDictionary = e2.Snapshot.Value as Dictionary<string, object>;
                foreach (var snapshot in snapshotDictionary)
                {
                    print(snapshot.Value);
                }
            }
        };
    }
    void writeNewUser(string userId, string score)
    {
        // Each call replaces the value at Leaders/userId with a plain string. The returned task is
        // not awaited, so the write finishes in the background.
        reference.Child("Leaders").Child(userId).SetValueAsync(score);
    }
    void load()
    {
        tx_score.GetComponent<Text>().text = ip_data.GetComponent<InputField>().text;
    }
}
/// <summary>
/// Holds a score as text; the parameterless constructor leaves score null.
/// </summary>
public class addscore
{
    public string score;
    public addscore()
    {

    }
    public addscore(string score)
    {
        this.score = score;
    }
}
