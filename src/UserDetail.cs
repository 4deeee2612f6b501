/*
 * Pairs a User with a response code as a serializable record.
 */
using System;

[Serializable]
public class UserDetail
{
    public User user;
    public int responseCode;
}
