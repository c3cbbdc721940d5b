/*
 * Serializable record of a user's name, Facebook ID, timestamp and stored data string, built
 * either empty or with all four fields set.
 */
using System;
using UnityEngine;

[Serializable]
public class DatabaseUser {
  public string Name;
  public string FacebookID;
  public long TimeStamp;
  public string StoredData;

  public DatabaseUser() {
  }
  
  public DatabaseUser(string name, string facebookID, long timespamp, string data) {
    Name = name;
    FacebookID = facebookID;
    TimeStamp = timespamp;
    StoredData = data;
  }
}
