#!/usr/bin/env bash
# Local mail server for the tests (Dovecot IMAP + submission over TLS, relaying to maildrop.py).
# Usage: mailserver.sh start|stop|resume DIR SIGNIN_PORT. Users NAME@localhost with password NAME-haslo.
set -eu
dir=$2; conf=$dir/dovecot.conf; here=$(cd "$(dirname "$0")" && pwd)
wait_port() { for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return; sleep 0.1; done; exit 1; }
case $1 in
stop) doveadm -c "$conf" stop 2>/dev/null || true; for _ in $(seq 50); do pgrep -f "dovecot -c $conf" >/dev/null || exit 0; sleep 0.1; done; exit 0 ;;
resume) dovecot -c "$conf"; wait_port 10993; wait_port 10465; exit 0 ;;
esac
pkill -x dovecot || true
pkill -f "aiosmtpd.*maildrop" || true
while pgrep -x dovecot >/dev/null; do sleep 0.1; done
rm -rf "$dir" && mkdir -p "$dir/run" "$dir/state"
openssl req -x509 -newkey rsa:2048 -nodes -keyout "$dir/key.pem" -out "$dir/cert.pem" -days 3650 -subj "/CN=localhost" \
  -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -addext "basicConstraints=critical,CA:TRUE" 2>/dev/null
cp "$dir/cert.pem" /usr/local/share/ca-certificates/mailclient-test.crt && update-ca-certificates >/dev/null 2>&1
for u in anna bartek celina dorota ewa filip gosia henryk iwona jan; do
  echo "$u@localhost:{PLAIN}$u-haslo" >> "$dir/users"; mkdir -p "$dir/home/$u@localhost/Maildir/"{cur,new,tmp}
done
chown -R dovecot:dovecot "$dir/home"
printf 'introspection_mode = post\nintrospection_url = http://127.0.0.1:%s/introspect\nusername_attribute = email\nactive_attribute = active\nactive_value = true\n' "$3" > "$dir/oauth2.conf.ext"
cat > "$conf" <<CONF
base_dir = $dir/run
state_dir = $dir/state
log_path = $dir/dovecot.log
protocols = imap submission
listen = 127.0.0.1
ssl = yes
ssl_cert = <$dir/cert.pem
ssl_key = <$dir/key.pem
disable_plaintext_auth = no
auth_mechanisms = plain login xoauth2 oauthbearer
hostname = localhost
first_valid_uid = 1
first_valid_gid = 1
passdb {
  driver = oauth2
  mechanisms = xoauth2 oauthbearer
  args = $dir/oauth2.conf.ext
}
passdb {
  driver = passwd-file
  mechanisms = plain login
  args = scheme=PLAIN username_format=%u $dir/users
}
userdb {
  driver = static
  args = uid=dovecot gid=dovecot home=$dir/home/%u
}
mail_location = maildir:~/Maildir
namespace inbox {
  inbox = yes
  mailbox Drafts {
    special_use = \Drafts
    auto = subscribe
  }
  mailbox Sent {
    special_use = \Sent
    auto = subscribe
  }
  mailbox Trash {
    special_use = \Trash
    auto = subscribe
  }
  mailbox Junk {
    special_use = \Junk
    auto = subscribe
  }
}
service imap-login {
  inet_listener imap {
    port = 10143
  }
  inet_listener imaps {
    port = 10993
    ssl = yes
  }
}
service submission-login {
  inet_listener submission {
    port = 10587
  }
  inet_listener submissions {
    port = 10465
    ssl = yes
  }
}
submission_relay_host = 127.0.0.1
submission_relay_port = 10025
submission_relay_trusted = yes
CONF
dovecot -c "$conf"
(cd "$here" && PYTHONPATH="$here" runuser -u dovecot -- /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:10025 \
  -c maildrop.Maildrop "$dir/home" >"$dir/maildrop.log" 2>&1 &)
wait_port 10993; wait_port 10465; wait_port 10025
