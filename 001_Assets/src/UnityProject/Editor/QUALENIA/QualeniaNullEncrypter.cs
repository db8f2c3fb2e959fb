/*
 * Pass-through QualeniaEncrypter: Encrypt and Decrypt return the string unchanged.
 */
using UnityEngine;

public class QualeniaNullEncrypter : QualeniaEncrypter {
    public QualeniaNullEncrypter() {
    }

    public string Encrypt(string s) {
        return s;
    }

    public string Decrypt(string s) {
        return s;
    }
}
