-- What the first login needs: a head office and its administrator, login "admin" with the
-- password "admin" (stored as its MD5, tm_encmethod 1, as the login compares it).
INSERT INTO tb_firma (fm_index, fm_idcentrali, fm_idindextab, fm_nazwa, fm_nazwaskr, fm_flagacentr)
VALUES (1, 1, 1, 'Firma', 'FIRMA', 1)
ON CONFLICT (fm_index) DO NOTHING;
SELECT setval(pg_get_serial_sequence('tb_firma', 'fm_index'), (SELECT max(fm_index) FROM tb_firma));

INSERT INTO tb_pracownicy (p_login, p_imie, p_nazwisko, p_czyaktywny, p_uprawnieniapriv, p_uprawnienia, p_firma)
VALUES ('admin', 'Administrator', '', true, -1, ARRAY[0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16], 1)
ON CONFLICT (p_login) DO NOTHING;

INSERT INTO ts_seriepracownikow (fm_index, p_idpracownika)
SELECT 1, p_idpracownika FROM tb_pracownicy WHERE p_login = 'admin'
ON CONFLICT DO NOTHING;

INSERT INTO tm_hasla (tm_login, tm_haslo, tm_encmethod, tm_centrala)
VALUES ('admin', md5('admin'), 1, 1)
ON CONFLICT (tm_login) DO NOTHING;
